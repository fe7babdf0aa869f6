namespace ru.galnenex.narde
{
    /// <summary>
    /// Asks the store to restore the earlier purchases ("appshoptransactionrestore").
    /// </summary>
    public class AppShopTransactionsRestore : MenuLogicBase
    {
    }
}
