namespace ru.galnenex.narde
{
    /// <summary>
    /// Restores what was bought for coins ("appshoprestorelocalbuy"): the saved items, and the
    /// board in use; then tells the player.
    /// </summary>
    public class AppShopRestoreLocalBuy : MenuLogicBase
    {
        public override void OnEnter(params object[] args)
        {
            ItemCollection saved = new ItemCollection();
            saved.LoadData();
            for (int i = 0; i < saved.Count; i++)
            {
                if (saved[i].Purchased && saved[i].ShopType == ItemModel.ShopTypes.local)
                    Controller.shop.SetItemPurchase(saved[i].ItemId, true);
            }
            if (Controller.ChooseBoard != null)
                ParentAdvanced.DoGlobalEvent(this, "on_choose_board", Controller.ChooseBoard.ItemId);
            ParentAdvanced.SetActiveLogic("appshopmessage", TextManager.GetString("Purchases restored"));
        }
    }
}
