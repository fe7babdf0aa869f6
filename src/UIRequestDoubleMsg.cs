/*
 * Yes/No prompt for a doubling request: its text comes from the show event, and it closes on the
 * result screen, a new game or either hide event, with other events passed to the base handler.
 */
using UnityEngine;
using ru.galnenex.logic;
using ru.galnenex.settings;
using UnityEngine.UI;

public class UIRequestDoubleMsg : UIComponent
{
    public Text text, YesBtntext, NoBtntext;

    protected override void InitText()
    {
        YesBtntext.text = TextManager.GetString("Yes");
        NoBtntext.text = TextManager.GetString("No");
    }

    public void SetInfo(params object[] args)
    {
        // The first argument must be the message string; any other type gives null text.
        text.text = args[0] as string;
    }
    
    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_request_double_message_show":
                Show();
                SetInfo(args.Args[0]);
                break;
            case "on_gameresult_show":
            case "on_request_double_message_hide":
            case "on_create_game":
            case "on_double_message_hide":
                Hide();
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }
}
