using System;
using System.Collections;
using System.Collections.Generic;
using CustomServer;
using ru.galnenex.logic;
using ru.galnenex.narde;
using ru.galnenex.utils;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The realtime client of the scene, made with this device's id.
/// </summary>
public class NetworkClient : Client
{
    public NetworkClient() : base(AfApi.UUID)
    {
    }
}

/// <summary>
/// Joins the logics to the realtime server through the Client beside it: the logics' requests
/// (on_main_connect, on_game_select, on_room_*, on_send_*, ...) go to the Client, and what the
/// Client hears comes to the active logic as end_* with {bool ok, payload}.
/// </summary>
public class NetworkAssigner : AssignerBase, IAssigner
{
    /// <summary>
    /// The logics' name of each answer; the payload is the answer's strings.
    /// </summary>
    static readonly Dictionary<short, string> ends = new Dictionary<short, string>()
    {
        { (short)TypeAnswer.FRIEND_GAME, "end_game_select" },
        { (short)TypeAnswer.B2PLAY, "end_room_connect" },
        { (short)TypeAnswer.RANDOM, "end_rematch_response" },
        { (short)TypeAnswer.START_RANDOM, "end_status_ready" },
        { (short)TypeAnswer.DICE_ROLLED, "end_opponent_rolled_dices" },
        { (short)TypeAnswer.ROOM_RECONNECT, "end_room_reconnect" },
        { (short)TypeAnswer.BACK_TO_CREATE, "end_room_reconnect" },
        { (short)TypeAnswer.TURN_DELIVERED, "end_end_status_turn" },
        { (short)TypeAnswer.DOUBLE_REQUEST, "end_request_double" },
        { (short)TypeAnswer.DOUBLE_RESPONSE, "end_double_response" },
        { (short)TypeAnswer.GAME_STAT, "end_stat_set_game" },
        { (short)TypeAnswer.CHAT_MSG, "end_chat_msg" },
        { (short)TypeAnswer.COUNT_PLAYERS, "end_get_count_players" },
        { (short)TypeAnswer.TOURNAMENT_JOIN, "end_tournament_join" },
        { (short)TypeAnswer.OPPONENT_DISCONNECT, "end_opponent_left" },
        { (short)TypeAnswer.CONNECT_DISCONNECT, "end_opponent_connect_err" },
        { (short)TypeAnswer.OPPONENT_NAMES, "end_opponent_name_set" },
        { (short)TypeAnswer.PLAYERS_STAT, "end_stat_set" },
        { (short)TypeAnswer.PLAYERS_READY, "end_player_ready" },
        { (short)TypeAnswer.GAME_INIT, "end_game_initialization" },
        { (short)TypeAnswer.END_TURN, "end_end_turn" },
        { (short)TypeAnswer.GAME_OVER, "end_game_over" },
        { (short)TypeAnswer.REMATCH_INVITE, "end_rematch_invite" },
        { 132, "end_new_mail_response" },
        { 136, "end_friend_action" },
        { (short)OpCodeCustom.PRESENT, "end_friend_game_invite_response" },
        { 140, "end_friends_response" }
    };

    /// <summary>
    /// The answers whose payload is one JSON text.
    /// </summary>
    static readonly short[] json = { 132, 140 };

    private Client client;

    void Awake()
    {
        GameMainLogic.Join(gameObject);
        client = GetComponent<Client>();
        client.OnConnectStatusChanged += StatusChanged;
        client.OnBalanceChanged += BalanceChanged;
        client.OnDataReceived += DataReceived;
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        object[] a = args.Args;
        switch (args.EventName)
        {
            case "on_main_connect":
                Connect((string)a[0], (string)a[1]);
                break;
            case "on_game_select":
            case "on_room_connect":
            case "on_room_join":
            case "on_room_reconnect":
            case "on_send_cmd":
            case "on_send_cmd_event":
            case "on_end_turn":
            case "on_offer_double":
            case "on_response_double":
                client.RaiseEvent((string)a[0]);
                break;
            case "on_send_chat_msg":
                client.RaiseEvent(a[0] + "|" + a[1]);
                break;
            case "on_leave_room":
                if (PhotonNetwork.inRoom)
                    client.LeaveRoom();
                break;
            case "on_send_opcustom":
                OpCustom(a);
                break;
            case "on_get_count_players":
                client.OpCustom((short)TypeAnswer.COUNT_PLAYERS, new Hashtable());
                break;
            case "on_custom_room_connect":
                client.ConnectRoom((string)a[0], true);
                break;
            case "on_tournament_connect":
                client.ConnectTournamentRoom((string)a[0]);
                break;
            case "on_late_reconnect":
                StopCoroutine("LateReconnect");
                StartCoroutine("LateReconnect", Convert.ToSingle(a[0]));
                break;
            case "on_stop_reconnect":
                StopCoroutine("LateReconnect");
                break;
            case "CloseConnection":
                client.Disconnect();
                break;
        }
    }

    /// <summary>
    /// The master is connected to once: asked again while on it (back from a room), the answer
    /// comes in the next frame, after the asking logic has done its part; while a room is being
    /// left, the lobby's answer is awaited.
    /// </summary>
    private void Connect(string host, string name)
    {
        if (name == MainSettings.MASTER && PhotonNetwork.connected)
        {
            if (!PhotonNetwork.inRoom && StaticHelpers.NetworkIsConnected)
                StartCoroutine(Connected());
            return;
        }
        client.Connect(host, name);
    }

    private IEnumerator Connected()
    {
        yield return null;
        Send("end_main_connect", true, PhotonNetwork.Server.ToString());
    }

    /// <summary>
    /// A custom operation: its code, then its arguments, loose or as one object[]; they go as the
    /// table {0: a, 1: b, ...}.
    /// </summary>
    private void OpCustom(object[] a)
    {
        object[] prms = a.Length == 2 && a[1] is object[] ? (object[])a[1] : a.Length > 1 ? a.Copy(1, a.Length - 1) : new object[0];
        Hashtable table = new Hashtable();
        for (int i = 0; i < prms.Length; i++)
            table[(byte)i] = prms[i];
        client.OpCustom(Convert.ToInt16(a[0]), table);
    }

    private IEnumerator LateReconnect(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Send("end_late_reconnect", false);
    }

    /// <summary>
    /// args: the Client's status and server name; the logics hear of the server they are on.
    /// </summary>
    private void StatusChanged(object[] args)
    {
        if (!this)
            return;
        bool connected = (string)args[0] == "Connected";
        StaticHelpers.NetworkIsConnected = connected;
        Send(connected ? "end_main_connect" : "end_internet_status_changed", connected, PhotonNetwork.Server.ToString());
    }

    private void BalanceChanged(object[] args)
    {
        if (!this)
            return;
        ((NardiController)Controller).Balance = (int)args[0];
    }

    /// <summary>
    /// A Client of a scene that is gone (static handlers stay) is not heard. The delivery of a
    /// turn carries the index to resend from (the answer's id) instead of strings, a JSON answer
    /// its text.
    /// </summary>
    private void DataReceived(PhotonDataStructure data)
    {
        string end;
        if (!this)
            return;
        if (!ends.TryGetValue(data.Cmd, out end))
        {
            Debug.Log("Not for the logics: " + data);
            return;
        }
        Send(end, data.Result == "1", data.Cmd == (short)TypeAnswer.TURN_DELIVERED ? (object)data.CmdId
            : Array.IndexOf(json, data.Cmd) >= 0 ? data.Payload[0] : data.Payload);
    }

    /// <summary>
    /// A logic's failure is logged, so that the Client goes on with what it was doing.
    /// </summary>
    private void Send(string end, params object[] payload)
    {
        try
        {
            SendActiveLogic(end, payload);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}
