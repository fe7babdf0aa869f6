using ru.galnenex.logic;

namespace ru.galnenex.narde
{
    /// <summary>
    /// Registered as "start"; nothing enters it. Adds no members.
    /// </summary>
    public class Start : NardiUnityLogicAdvanced, ILogic, IUnityLogic
    {
    }
}
