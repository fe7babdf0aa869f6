namespace ru.galnenex.narde
{
    /// <summary>
    /// The daily bonus screen ("dailybonus"): takes the day's bonus from the server (get_bonus).
    /// </summary>
    public class DailyBonusLogic : MenuLogicBase
    {
    }
}
