namespace ru.galnenex.narde
{
    /// <summary>
    /// Settings of the current online game that the server sends at its start.
    /// </summary>
    public static class MPVariables
    {
        /// <summary>
        /// Seconds a player has for one turn.
        /// </summary>
        public static float TimeoutTurnInterval = 40f;
    }
}
