/*
 * Narde logic class that adds nothing beyond its base constructor.
 */
using ru.galnenex.logic;
using UnityEngine;


namespace ru.galnenex.narde
{
    public class Sync : NardiUnityLogicAdvanced, ILogic, IUnityLogic
    {

        public Sync () : base ()
        {
        }
    }

}
