/*
 * In-game menu with localized Resume, Restart and Main Menu labels, shown and hidden by events; it
 * also closes when the game result appears, and other events go to the base handler.
 */
using UnityEngine;
using ru.galnenex.logic;
using ru.galnenex.settings;
using UnityEngine.UI;

public class UIMenu : UIComponent
{
    public Text ResumeBtnText, RestartBtnText, MainMenuBtnText;

    public override void _Start()
    {
        // Labels are set once at start-up, before the base start-up runs.
        ResumeBtnText.text = TextManager.GetString("Resume");
        RestartBtnText.text = TextManager.GetString("Restart");
        MainMenuBtnText.text = TextManager.GetString("Main Menu");
        base._Start();
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_message_menu_show":
                Show();
                break;
            case "on_gameresult_show":
            case "on_message_menu_hide":
                Hide();
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }
}
