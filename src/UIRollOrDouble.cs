/*
 * Shows the localized Roll and Double buttons on request and hides them when asked or when a
 * two-button prompt appears; other events are not passed on to the base handler.
 */
using UnityEngine;
using ru.galnenex.logic;
using ru.galnenex.settings;
using UnityEngine.UI;

public class UIRollOrDouble : UIComponent
{
    public Text RollBtntext, DoubleBtntext;

    protected override void InitText()
    {
        RollBtntext.text = TextManager.GetString("ROLL");
        DoubleBtntext.text = TextManager.GetString("DOUBLE");
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_show_roll_btn":
                Show();
                break;
            case "on_message_show_react":
            case "on_hide_roll_btn":
                Hide();
                break;
        }
    }
}
