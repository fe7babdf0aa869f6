namespace ru.galnenex.narde
{
    /// <summary>
    /// Buys a shop item for coins ("appshoplocalbuy"): the balance pays, and a board is marked bought,
    /// chosen and used; with too few coins the fast buy opens.
    /// </summary>
    public class AppShopLocalBuy : MenuLogicBase
    {
        public override void OnEnter(params object[] args)
        {
            ItemModel im = (ItemModel)args[0];
            if (Controller.Balance < im.Cost)
            {
                ParentAdvanced.SetActiveLogic("appfastbuy", im.Cost, "appshopready");
                return;
            }
            Controller.Balance -= (int)im.Cost;
            Controller.shop.SetItemPurchase(im.ItemId, true);
            if (im.PurchaseType == ItemModel.PurchaseTypes.board)
            {
                Controller.ChooseBoard = im;
                Controller.UsingMyBoard = true;
                ParentAdvanced.DoGlobalEvent(this, "on_choose_board", im.ItemId);
                ParentAdvanced.DoGlobalEvent(this, "on_using_my_board_changed", true);
            }
            Controller.shop.SaveData();
            ParentAdvanced.SetActiveLogic("appshopmessage", TextManager.GetString("Purchase completed"));
        }
    }
}
