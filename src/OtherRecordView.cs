using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the scores around the player: rank, name and score, the player's own name lit as in
/// WinnerRecordView.
/// </summary>
public class OtherRecordView : UIComponent
{
    public Text placeText;
    public Text nickNameText;
    public Text scoreText;

    public void Init(int place, int score, string nickname, bool itsMe)
    {
        placeText.text = place.ToString();
        nickNameText.text = nickname;
        scoreText.text = score.ToString();

        if (itsMe)
        {
            nickNameText.color = new Color32(0xc8, 0xff, 0xff, 0xff);
        }
        else
        {
            nickNameText.color = new Color32(0xb7, 0xb0, 0xf5, 0xff);
        }
    }
}
