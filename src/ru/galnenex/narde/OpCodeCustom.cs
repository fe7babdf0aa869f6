namespace ru.galnenex.narde
{
    /// <summary>
    /// Custom operations of the realtime server that have a name; the others (130 lobby, 132-134
    /// mail, 135/136 friend actions, 140 friends) are written as numbers.
    /// </summary>
    public enum OpCodeCustom : short
    {
        PRESENT = 137
    }
}
