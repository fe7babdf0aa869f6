/*
 * Shows one leaderboard winner row with its nickname, score and avatar, colouring the player's own
 * name differently.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinnerRecordView : UIComponent
{
    public Image avatarImage;
    public Text nickNameText;
    public Text scoreText;

    public WinnerRecordModel model;

    public void Init(int place, int id, int score, string nickname, bool itsMe, IRecord record)
    {
        nickNameText.text = nickname;
        scoreText.text = score.ToString();

        // record must be a WinnerRecordModel or the cast throws; the model is linked back to this
        // view.
        model = (WinnerRecordModel)record;
        model.view = this;

        if (itsMe)
        {
            nickNameText.color = new Color32(0xc8, 0xff, 0xff, 0xff);
        }
        else
        {
            nickNameText.color = new Color32(0xb7, 0xb0, 0xf5, 0xff);
        }
    }

    public void SetImage(Sprite image)
    {
        avatarImage.sprite = image;
    }

    /// <summary>
    /// Resets the avatar to the default, so a reused row does not show the previous picture.
    /// </summary>
    public override void Hide()
    {
        avatarImage.sprite = StaticHelpers.DefaultAvatar;
        base.Hide();
    }
}
