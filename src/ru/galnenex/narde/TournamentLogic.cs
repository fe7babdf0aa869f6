namespace ru.galnenex.narde
{
    /// <summary>
    /// The tournament screen ("tournament"): the bracket of the tournament the player is in, and its rooms.
    /// </summary>
    public class TournamentLogic : MenuLogicBase
    {
    }
}
