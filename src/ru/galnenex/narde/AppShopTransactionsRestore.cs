namespace ru.galnenex.narde
{
    /// <summary>
    /// Restores the store purchases ("appshoptransactionrestore"): the store gives back what it
    /// holds, the receipts go to the server, and the coin-bought items are restored after.
    /// </summary>
    public class AppShopTransactionsRestore : MenuLogicBase
    {
        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_restore_purchases");
        }

        public override void End(params object[] args)
        {
            if ((string)args[0] == "end_restore_finished")
                ParentAdvanced.SetActiveLogic("appshopsendreceipt", "appshoprestorelocalbuy");
        }
    }
}
