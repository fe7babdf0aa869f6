using System.Collections.Generic;
using Newtonsoft.Json;
using ru.galnenex.logic;
using UnityEngine;

/// <summary>
/// The component that sends the game's HTTP requests to the server: on_afapi_request(kind,
/// request, method) comes through its AfApiAssigner, and the request's keys go as the params of a
/// JSON-RPC call named kind, sent by the AFJsonRpc beside it to the server of MainSettings; the
/// replies come back as its results. UUID is the id that AFJsonRpc makes of this device, which the
/// server knows the player by.
/// </summary>
public class AfApi : MonoBehaviour, IGameComponent
{
    private AFJsonRpc rpc;

    public event DLogicEvent OnResult;

    public static string UUID
    {
        get { return AFJsonRpc.UUID; }
    }

    public bool IsShow { get; set; }

    void Awake()
    {
        rpc = GetComponent<AFJsonRpc>();
        rpc.OnResult += (sender, args) =>
        {
            if (OnResult != null)
                OnResult(this, args);
        };
    }

    /// <summary>
    /// args: the kind of request, its keys (Dictionary), and "POST" or "GET"; both are sent the
    /// same way.
    /// </summary>
    public void Do(params object[] args)
    {
        string host = "http://" + MainSettings.HOST_HTTP + ":" + MainSettings.HTTP_PORT + "/lb/nardi/";
        rpc.DoHost(args[0], host, JsonConvert.SerializeObject((Dictionary<string, object>)args[1]));
    }

    public void Show(params object[] args)
    {
    }

    public void Hide(params object[] args)
    {
    }
}
