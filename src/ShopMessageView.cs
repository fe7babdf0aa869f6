using ru.galnenex.logic;
using UnityEngine.UI;

/// <summary>
/// The shop's message box (on_shop_message_show): the text and an OK button, enabled whenever a
/// message shows, that closes it and sends btn_OkBtn.
/// </summary>
public class ShopMessageView : UIComponent
{
    public Text MessageText;

    public override void OnBtnClick(string name)
    {
        Hide();
        base.OnBtnClick(name);
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_shop_message_show":
                MessageText.text = (string)args.Args[0];
                Show();
                Enable(true);
                break;
            case "on_shop_message_hide":
            case "on_close_menus":
                Hide();
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }
}
