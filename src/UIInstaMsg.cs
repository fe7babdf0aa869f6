/*
 * Shows a short message that hides itself two seconds after the latest one arrives, and closes
 * early when other screens open.
 */
using System.Collections.Generic;
using UnityEngine;
using ru.galnenex.logic;
using ru.galnenex.settings;
using UnityEngine.UI;

public class UIInstaMsg : UIComponent
{
    public Text text;

    public void SetInfo(params object[] args)
    {
        text.text = args[0] as string;
        // Stopping and restarting the named coroutine gives each new message a full two seconds.
        StopCoroutine("HideEnum");
        StartCoroutine("HideEnum", 2f);
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_instant_message_show":
                Show();
                SetInfo(args.Args[0]);
                break;
            case "on_ui_message_show":
            case "on_s4op_show":
            case "on_message_show":
            case "on_gameresult_show":
            case "on_instant_message_hide":
                Hide();
                break;
        }
    }


    /// <summary>
    /// Waits the given number of seconds, then hides the panel.
    /// </summary>
    private System.Collections.IEnumerator HideEnum(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        base.Hide();
    }
    
}
