using System.ComponentModel;

/// <summary>
/// One online game of the player's history. result: 0 plain end, 1 resign, 2 timeout, 3 gammon,
/// 4 backgammon, 5 double rejected; win tells whether the player won. result_text is not sent:
/// the game writes it.
/// </summary>
public class HistoryModel
{
    public int result { get; set; }

    public bool win { get; set; }

    public int bet { get; set; }

    public int win_amount { get; set; }

    [DefaultValue("")]
    public string date { get; set; }

    [DefaultValue("")]
    public string username { get; set; }

    public string result_text { get; set; }
}
