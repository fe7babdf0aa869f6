/*
 * Turns raycast blocking on the root CanvasGroup on or off in response to the global
 * "on_disable_raycast" and "on_enable_raycast" events. When Group is unassigned, _Start falls back
 * to the CanvasGroup on the same object.
 */
using UnityEngine;
using ru.galnenex.logic;

public class UIRootCanvasComponent : UIComponent
{
    public CanvasGroup Group;

    public override void _Start()
    {
        base._Start();
        if (Group == null)
            Group = GetComponent<CanvasGroup>();
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_disable_raycast":
                Group.blocksRaycasts = false;
                break;
            case "on_enable_raycast":
                Group.blocksRaycasts = true;
                break;
        }
    }
}
