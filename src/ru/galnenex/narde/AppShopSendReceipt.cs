namespace ru.galnenex.narde
{
    /// <summary>
    /// Sends the receipts of the store purchases to the server ("appshopsendreceipt"), then returns to the logic named in args[0].
    /// </summary>
    public class AppShopSendReceipt : MenuLogicBase
    {
    }
}
