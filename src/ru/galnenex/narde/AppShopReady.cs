namespace ru.galnenex.narde
{
    /// <summary>
    /// The shop waiting for the player ("appshopready"): a click on an item buys it, for money
    /// (appshopglobalbuy) or for coins (appshoplocalbuy); Restore restores the purchases, and the
    /// free coins come from a rewarded video when one is ready.
    /// </summary>
    public class AppShopReady : MenuLogicBase
    {
        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable");
            ParentAdvanced.DoGlobalEvent(this, "on_get_adcolony_state");
        }

        public override void End(params object[] args)
        {
            switch ((string)args[0])
            {
                case "end_on_item_click":
                    ItemModel im = (ItemModel)args[1];
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
                    ParentAdvanced.SetActiveLogic(im.ShopType == ItemModel.ShopTypes.@global ? "appshopglobalbuy" : "appshoplocalbuy", im);
                    break;
                case "end_get_adcolony_state":
                    ParentAdvanced.DoGlobalEvent(this, "on_set_freecoins_btn_state", (bool)args[1]);
                    break;
            }
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_RestoreBtn":
                    ParentAdvanced.SetActiveLogic("appshoptransactionrestore");
                    break;
                case "btn_GetFreeCoinsBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_show_adcolony");
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }
    }
}
