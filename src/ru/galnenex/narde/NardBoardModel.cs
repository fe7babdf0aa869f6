namespace ru.galnenex.narde
{
    /// <summary>
    /// The size of the board: 24 points.
    /// </summary>
    public static class NardBoardModel
    {
        public const int fieldsCount = 24;
    }
}
