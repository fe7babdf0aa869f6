namespace ru.galnenex.narde
{
    /// <summary>
    /// Signs the player up for the tournament of the table chosen in the lobby ("tournamentreg").
    /// </summary>
    public class TournamentSignInLogic : NardiUnityLogicAdvanced
    {
    }
}
