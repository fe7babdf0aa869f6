namespace ru.galnenex.narde
{
    /// <summary>
    /// The base of the lobby's screens: the footer and back buttons, and the counters of their
    /// retries.
    /// </summary>
    public class MenuLogicBase : NardiUnityLogicAdvanced
    {
        protected string menu = string.Empty;
        protected int unbindRetry = 3;
        protected int recnctCtr = 0;
    }
}
