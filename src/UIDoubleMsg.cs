/*
 * Dialog for the opponent's offer to double the stake. "on_double_message_show" shows it with the
 * offered multiplier and both avatars taken from StaticHelpers. A new game, the game result, a
 * message reaction or an explicit hide event closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using ru.galnenex.logic;

public class UIDoubleMsg : UIComponent
{

    public Text MainText;
    public Text SecondText;
    public Text YesBtnText;
    public Text BeaverBtnText;
    public Text NoBtnText;
    public Text MultiText;

    public Image MyAvatar;
    public Image OppAvatar;

    protected override void InitText()
    {
        SecondText.text = TextManager.GetString("Opponent is challenging you to double the bet.##If you decline, you will lose the game");
        MainText.text = TextManager.GetString("OPPONENT OFFERS TO DOUBLE TO");
        YesBtnText.text =  TextManager.GetString("YES");
        BeaverBtnText.text = TextManager.GetString("YES. DOUBLE AGAIN");
        NoBtnText.text = TextManager.GetString("NO. GIVE UP");
    }

    public void SetInfo(params object[] args)
    {
        // For example, 4 shows as "X4".
        MultiText.text = string.Format("X{0}", args[0]);
        MyAvatar.sprite = StaticHelpers.MyAvatar;
        OppAvatar.sprite = StaticHelpers.OppAvatar;
    }

    protected override void HandleOnGlobalEvent(System.Object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_double_message_show":
                // The avatars are read from StaticHelpers at this moment, so they must already be
                // set there.
                Show();
                SetInfo(args.Args[0]);
                break;
            case "on_create_game":
            case "on_gameresult_show":
            case "on_message_show_react":
            case "on_double_message_hide":
                Hide();
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }

}
