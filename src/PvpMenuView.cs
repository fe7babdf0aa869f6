using ru.galnenex.logic;

/// <summary>
/// The two-player menu (on_show_pvp): play online, hot seat on this device, or back to the lobby.
/// It closes when a game or another screen opens.
/// </summary>
public class PvpMenuView : UIComponent
{
    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_show_pvp":
                Show();
                break;
            case "on_create_game":
            case "on_show_moneygames":
            case "on_show_mainlobby":
            case "on_close_menus":
                Hide();
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }
}
