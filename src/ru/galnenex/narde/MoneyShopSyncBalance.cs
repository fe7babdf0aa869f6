namespace ru.galnenex.narde
{
    /// <summary>
    /// Registered as "moneygamesyncbalance"; nothing enters it. Adds no members.
    /// </summary>
    public class MoneyShopSyncBalance : NardiUnityLogicAdvanced
    {
    }
}
