/*
 * Forwards on_afapi_request events to a Do call and passes each result on to the active
 * controller.
 */
using UnityEngine;
using ru.galnenex.utils;
using ru.galnenex.logic;

public class AfApiAssigner : AssignerBase, IAssigner {    
    override protected void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        if (args.EventName == "on_afapi_request") {
                Do("Do", args.Args);
        }
    }

    override protected void HandleOnResult(object sender, LogicEventArgs args)
    {
        // The event name becomes the first argument, ahead of the result's own arguments.
        Controller.Active.Do(U.Insert<object>(args.Args, args.EventName, 0));
    }
}
