namespace ru.galnenex.narde
{
    /// <summary>
    /// Shows a shop message (args[0]) until the player closes it ("appshopmessage"), then the shop
    /// waits again.
    /// </summary>
    public class AppShopMessage : MenuLogicBase
    {
        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_shop_message_show", (string)args[0]);
        }

        public override void Btn(params object[] args)
        {
            if ((string)args[0] == "btn_OkBtn")
                ParentAdvanced.SetActiveLogic("appshopready");
            else
                base.Btn(args);
        }

        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_shop_message_hide");
        }
    }
}
