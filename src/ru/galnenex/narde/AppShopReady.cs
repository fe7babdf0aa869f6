namespace ru.galnenex.narde
{
    /// <summary>
    /// The shop waiting for the player ("appshopready"): a click on an item buys it, for money or for coins.
    /// </summary>
    public class AppShopReady : MenuLogicBase
    {
    }
}
