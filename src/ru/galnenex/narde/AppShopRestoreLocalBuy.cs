namespace ru.galnenex.narde
{
    /// <summary>
    /// Marks again the items bought earlier for coins ("appshoprestorelocalbuy").
    /// </summary>
    public class AppShopRestoreLocalBuy : MenuLogicBase
    {
    }
}
