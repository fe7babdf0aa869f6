namespace ru.galnenex.narde
{
    /// <summary>
    /// Shows a shop message until the player closes it ("appshopmessage").
    /// </summary>
    public class AppShopMessage : MenuLogicBase
    {
    }
}
