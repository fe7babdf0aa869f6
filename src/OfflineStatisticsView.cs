using UnityEngine.UI;

/// <summary>
/// Stats tab of the profile: the player's offline statistics.
/// </summary>
public class OfflineStatisticsView : UITransitionComponent
{
    public Text WinsText;
    public Text MarsText;
    public Text LoseText;
    public Text LoseMarsText;
    public Text GamesText;
    public Text WinStreakText;

    /// <summary>
    /// a holds wins, mars, losses, lost mars, games and win streak, in the order on_set_stat sends.
    /// </summary>
    public void SetStat(object[] a)
    {
        WinsText.text = TextManager.GetString("WINS") + ": " + a[0];
        MarsText.text = TextManager.GetString("MARS") + ": " + a[1];
        LoseText.text = TextManager.GetString("LOSSES") + ": " + a[2];
        LoseMarsText.text = TextManager.GetString("LOST MARS") + ": " + a[3];
        GamesText.text = TextManager.GetString("GAMES") + ": " + a[4];
        WinStreakText.text = TextManager.GetString("WIN STREAK") + ": " + a[5];
    }
}
