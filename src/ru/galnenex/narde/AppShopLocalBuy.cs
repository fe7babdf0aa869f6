namespace ru.galnenex.narde
{
    /// <summary>
    /// Buys a shop item for coins ("appshoplocalbuy").
    /// </summary>
    public class AppShopLocalBuy : MenuLogicBase
    {
    }
}
