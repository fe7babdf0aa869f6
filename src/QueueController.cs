/*
 * Drains the shared MainSettings.inCommands queue from Update and turns the disconnect codes "75"
 * and "DC" into an "EventInternetIsNotAvailable" result raised through OnResult.
 */
using ru.galnenex.logic;
using System;
using UnityEngine;

public class QueueController : GameComponentBase, IGameComponent
{
    public override event DLogicEvent OnResult;

    public void ProcessCommands()
    {
        // Only one message is dequeued per call, so a backlog of n messages takes n frames to
        // clear.
        if (MainSettings.inCommands.Count > 0)
        {
            string request = MainSettings.inCommands.Dequeue();
            ProcessCommand(request);
        }
    }

    private void ProcessCommand(string strMessage)
    {
        try
        {
            string[] fields = strMessage.Split('|');
            // The first '|'-separated field is the code, and every code other than these two is
            // dropped silently.
            switch (fields[0])
            {
                default:
                    return;
                case "75":
                case "DC":
                    OnResult(this, new LogicEventArgs("EventInternetIsNotAvailable", false));
                    return;
            }
        }
        catch (Exception exception)
        {
            // Any failure while parsing, such as a null message, is logged and then reported the
            // same way as a disconnect.
            Debug.LogException(exception);
            OnResult(this, new LogicEventArgs("EventInternetIsNotAvailable", false));
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
        ProcessCommands();
    }
}
