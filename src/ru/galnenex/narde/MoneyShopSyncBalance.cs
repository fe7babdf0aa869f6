namespace ru.galnenex.narde
{
    /// <summary>
    /// Fetches the balance from the server ("moneygamesyncbalance").
    /// </summary>
    public class MoneyShopSyncBalance : NardiUnityLogicAdvanced
    {
    }
}
