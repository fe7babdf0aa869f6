// Stand-in for Photon PUN classic 1.x (not the SDK), with the custom members the game's client uses
// (OnEvent, OnResponse, OnError, OnPlayerStatusChanged, OnSliceIndexChanged, ReJoinRoom). It talks to
// the realtime part of the stand-in server (stubs/Server) over one TCP connection in the stand-in's
// own format (Wire.cs). A reader thread queues what arrives; a hidden object's Update ("PhotonMono")
// hands it out on the main thread, inside the engine's frame: the PUN callbacks to every enabled
// PunBehaviour on an active scene object, the custom ones to the delegate fields. Only what the
// game calls is here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using StandIn.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Msg = StandIn.Photon.Wire.Msg;

namespace Photon
{
    /// <summary>
    /// PUN's PunBehaviour derives from Photon.MonoBehaviour, which gives it photonView, while this
    /// one derives straight from UnityEngine.MonoBehaviour.
    /// </summary>
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnLobbyStatisticsUpdate() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
    }

    /// <summary>On the hidden "PhotonMono" object: delivers what the connection received, once a frame.</summary>
    internal sealed class PhotonDispatcher : UnityEngine.MonoBehaviour
    {
        void Update() { PhotonNetwork.Service(); }
    }
}

public delegate void EventCallback(byte eventCode, object content, int senderId);

public enum ServerConnection { MasterServer, GameServer }

public enum DisconnectCause { ExceptionOnConnect, Exception, DisconnectByServerTimeout, DisconnectByClientTimeout, DisconnectByServerLogic, DisconnectByServerUserLimit }

public enum LobbyType : byte { Default = 0, SqlLobby = 2 }

public enum MatchmakingMode : byte { FillRoom = 0, SerialMatching = 1, RandomMatching = 2 }

public enum EventCaching : byte { DoNotCache = 0, AddToRoomCache = 4 }

public static class OperationCode
{
    public const byte JoinGame = 226;
    public const byte CreateGame = 227;
    public const byte Authenticate = 230;
}

public class TypedLobby
{
    public string Name;
    public LobbyType Type;

    public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class RaiseEventOptions
{
    public int[] TargetActors;
    public bool Encrypt;
    public EventCaching CachingOption;
}

public class AuthenticationValues
{
    public string UserId;

    public AuthenticationValues(string userId) { UserId = userId; }
}

public class PhotonPlayer
{
    /// <summary>The actor number in the room (1-based); -1 outside a room.</summary>
    public int ID = -1;

    public string ToStringFull() { return "#" + ID; }

    public override string ToString() { return "#" + ID; }
}

public class Room
{
    public string name;
}

public class NetworkingPeer
{
    /// <summary>
    /// This stub only stores the level and filters no log by it, whereas PUN uses this level to
    /// choose what it logs.
    /// </summary>
    public DebugLevel DebugOut;
    /// <summary>"host:port" of the last connection.</summary>
    public string ServerAddress = "";
    /// <summary>The same address (master and rooms are one server here); ReconnectAndRejoin goes there.</summary>
    public string GameServerAddress = "";

    /// <summary>Sends an operation; the server answers through PhotonNetwork.OnResponse. False when not connected.</summary>
    public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
    {
        // sendReliable is ignored in this stub because every message goes in order over one TCP
        // stream, whereas Photon can send an operation unreliably.
        return PhotonNetwork.Send(Msg.Op, customOpCode, customOpParameters ?? new Dictionary<byte, object>());
    }
}

public static class PhotonNetwork
{
    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
    public static AuthenticationValues AuthValues { get; set; }

    public static EventCallback OnEventCall;
    public static Action<EventData> OnEvent;
    public static Action<OperationResponse> OnResponse;
    public static Action<OperationResponse> OnError;
    public static Action<int, bool> OnPlayerStatusChanged;
    public static Action<object> OnSliceIndexChanged;

    public static PhotonPlayer player { get; } = new PhotonPlayer();
    public static Room room { get { CheckSession(); return currentRoom; } }
    public static bool connected { get { CheckSession(); return conn != null; } }
    /// <summary>Connected, welcomed by the server, and no join, create or leave waiting for its answer.</summary>
    public static bool connectedAndReady { get { CheckSession(); return conn != null && welcomed && pending == 0; } }
    /// <summary>
    /// In this stub this is always false and has no setter, whereas in PUN offlineMode can be set
    /// so the game plays without any server.
    /// </summary>
    public static bool offlineMode { get { return false; } }
    public static bool inRoom { get { return room != null; } }
    public static ServerConnection Server { get { return room != null ? ServerConnection.GameServer : ServerConnection.MasterServer; } }

    private static Connection conn;
    private static bool welcomed;
    private static int pending;
    private static Room currentRoom;
    private static string lastRoom;
    private static string lobbyName = "";
    private static readonly Dictionary<int, PhotonPlayer> players = new Dictionary<int, PhotonPlayer>();
    private static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
    private static Photon.PhotonDispatcher dispatcher;
    private static readonly Stopwatch clock = Stopwatch.StartNew();
    private static long lastPingSent = -1;
    /// <summary>
    /// This stub measures ping from its own ping message, sent every 2000 ms once welcomed, and
    /// reports 1 until the first answer. PUN's GetPing reports the peer's round-trip time instead.
    /// </summary>
    private static int ping = 1;

    /// <summary>The round trip of the last ping, in ms (at least 1).</summary>
    public static int GetPing() { return ping; }

    public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion)
    {
        CheckSession();
        if (conn != null)
        {
            UnityEngine.Debug.LogWarning("ConnectToMaster: already connected");
            return false;
        }
        return Open(masterServerAddress, port, false);
    }

    /// <summary>
    /// Connects to networkingPeer.GameServerAddress and rejoins the last room (the one neither left
    /// with LeaveRoom nor replaced by another) with the same actor: OnConnectedToPhoton, then
    /// OnJoinedRoom or OnError. With no last room it connects as ConnectToMaster does (OnConnectedToMaster).
    /// A live connection is closed first (the server sees a drop).
    /// </summary>
    public static bool ReconnectAndRejoin()
    {
        CheckSession();
        string address = string.IsNullOrEmpty(networkingPeer.GameServerAddress) ? networkingPeer.ServerAddress : networkingPeer.GameServerAddress;
        int colon = address == null ? -1 : address.LastIndexOf(':');
        int port;
        if (colon <= 0 || !int.TryParse(address.Substring(colon + 1), out port))
        {
            UnityEngine.Debug.LogWarning("ReconnectAndRejoin: no server address");
            return false;
        }
        if (conn != null) Drop();
        return Open(address.Substring(0, colon), port, lastRoom != null);
    }

    public static void Disconnect()
    {
        CheckSession();
        if (conn == null) return;
        Drop();
        inbox.Enqueue(() => Each(b => b.OnDisconnectedFromPhoton()));
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        lobbyName = typedLobby != null && typedLobby.Name != null ? typedLobby.Name : "";
        return Send(Msg.JoinLobby, lobbyName);
    }

    public static bool JoinRoom(string roomName) { return Enter(Msg.Join, roomName, false, -1); }

    /// <summary>Takes this user's seat in the room again (the same actor number), telling the server the slice index.</summary>
    public static bool ReJoinRoom(string roomName, int sliceIndex) { return Enter(Msg.Join, roomName, true, sliceIndex); }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return Create(roomName, roomOptions, typedLobby, true); }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return Create(roomName, roomOptions, typedLobby, false); }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType,
        TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers)
    {
        // This stub drops matchingType and expectedUsers, whereas PUN passes both to the server's
        // matchmaking.
        return Enter(Msg.JoinRandom, LobbyOf(typedLobby), sqlLobbyFilter ?? "", expectedCustomRoomProperties, expectedMaxPlayers);
    }

    public static bool LeaveRoom()
    {
        if (!inRoom) return false;
        lastRoom = null;
        if (!Send(Msg.Leave)) return false;
        pending++;
        return true;
    }

    /// <summary>Every event goes to the room's plugin on the server (the options are not used).</summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        // sendReliable is ignored too. In PUN the event goes to other players in the room, chosen
        // by TargetActors and the caching option.
        return inRoom && Send(Msg.Raise, eventCode, eventContent);
    }

    // ---------------------------------------------------------------- the stand-in's own part

    private static bool Create(string roomName, RoomOptions options, TypedLobby typedLobby, bool joinIfExists)
    {
        options = options ?? new RoomOptions();
        Hashtable props = new Hashtable();
        if (options.CustomRoomProperties != null)
            foreach (KeyValuePair<object, object> p in (Dictionary<object, object>)options.CustomRoomProperties) props[p.Key] = p.Value;
        return Enter(Msg.Create, roomName ?? "", LobbyOf(typedLobby), options.MaxPlayers, props,
            options.CustomRoomPropertiesForLobby ?? new string[0], joinIfExists);
    }

    private static bool Enter(params object[] message)
    {
        if (inRoom)
        {
            UnityEngine.Debug.LogError("PhotonNetwork: already in a room");
            return false;
        }
        if (!Send(message)) return false;
        pending++;
        return true;
    }

    private static string LobbyOf(TypedLobby typedLobby)
    {
        return typedLobby != null && typedLobby.Name != null ? typedLobby.Name : lobbyName;
    }

    internal static bool Send(params object[] message)
    {
        CheckSession();
        Connection c = conn;
        return c != null && c.Send(message);
    }

    private static bool Open(string host, int port, bool rejoin)
    {
        EnsureDispatcher();
        string address = host + ":" + port;
        networkingPeer.ServerAddress = address;
        networkingPeer.GameServerAddress = address;
        Connection c;
        try
        {
            c = new Connection(host, port);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("PhotonNetwork: cannot connect to " + address + ": " + e.Message);
            inbox.Enqueue(() =>
            {
                Each(b => b.OnFailedToConnectToPhoton(DisconnectCause.ExceptionOnConnect));
                Each(b => b.OnDisconnectedFromPhoton());
            });
            return true;
        }
        conn = c;
        c.Rejoin = rejoin;
        c.Send(Msg.Hello, AuthValues != null && AuthValues.UserId != null ? AuthValues.UserId : "");
        if (rejoin)
        {
            c.Send(Msg.Join, lastRoom, true, -1);
            pending++;
        }
        inbox.Enqueue(() => { if (conn == c) Each(b => b.OnConnectedToPhoton()); });
        c.StartReading();
        return true;
    }

    /// <summary>Closes the connection at once, no callback; the room is kept as the last one.</summary>
    private static void Drop()
    {
        Connection c = conn;
        conn = null;
        if (c != null) c.Close();
        ClearRoom();
        welcomed = false;
        pending = 0;
    }

    private static void ClearRoom()
    {
        currentRoom = null;
        player.ID = -1;
        players.Clear();
    }

    /// <summary>After Engine.Reset the hidden object is gone: the next use starts a clean session.</summary>
    private static void CheckSession()
    {
        if (!ReferenceEquals(dispatcher, null) && dispatcher == null)
        {
            dispatcher = null;
            Drop();
            Action stale;
            while (inbox.TryDequeue(out stale)) { }
            lastRoom = null;
            lobbyName = "";
            lastPingSent = -1;
            ping = 1;
        }
    }

    private static void EnsureDispatcher()
    {
        CheckSession();
        if (dispatcher != null) return;
        // PUN's PhotonMono is kept across scene loads with DontDestroyOnLoad, but this object is
        // not, so a scene load that destroys it ends the session through CheckSession.
        dispatcher = new UnityEngine.GameObject("PhotonMono").AddComponent<Photon.PhotonDispatcher>();
    }

    /// <summary>The dispatcher's Update: a ping now and then, and everything received so far.</summary>
    internal static void Service()
    {
        CheckSession();
        if (conn != null && welcomed && (lastPingSent < 0 || clock.ElapsedMilliseconds - lastPingSent >= 2000))
        {
            lastPingSent = clock.ElapsedMilliseconds;
            conn.Send(Msg.Ping, lastPingSent);
        }
        Action next;
        while (inbox.TryDequeue(out next))
        {
            try { next(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }
    }

    /// <summary>A message from the server, on the main thread.</summary>
    private static void Handle(Connection c, object[] m)
    {
        if (c != conn) return;
        switch ((byte)m[0])
        {
            case Msg.Welcome:
                welcomed = true;
                if (!c.Rejoin) Each(b => b.OnConnectedToMaster());
                break;
            case Msg.JoinedLobby:
                Each(b => b.OnJoinedLobby());
                break;
            case Msg.Joined:
                {
                    Done();
                    ClearRoom();
                    currentRoom = new Room { name = (string)m[1] };
                    lastRoom = currentRoom.name;
                    player.ID = (int)m[2];
                    players[player.ID] = player;
                    foreach (int other in (int[])m[4]) players[other] = new PhotonPlayer { ID = other };
                    if ((bool)m[3]) Each(b => b.OnCreatedRoom());
                    Each(b => b.OnJoinedRoom());
                }
                break;
            case Msg.RandomFailed:
                Done();
                Each(b => b.OnPhotonRandomJoinFailed(new object[] { m[1], m[2] }));
                break;
            case Msg.Error:
                {
                    byte op = (byte)m[1];
                    if (op == OperationCode.JoinGame || op == OperationCode.CreateGame) Done();
                    var response = new OperationResponse { OperationCode = op, ReturnCode = (short)m[2], Parameters = (Dictionary<byte, object>)m[3] };
                    UnityEngine.Debug.LogWarning("PhotonNetwork: operation " + op + " failed: " + m[4]);
                    Call(ref OnError, d => d(response));
                }
                break;
            case Msg.Left:
                Done();
                ClearRoom();
                Each(b => b.OnLeftRoom());
                Each(b => b.OnConnectedToMaster());
                break;
            case Msg.Response:
                {
                    var response = new OperationResponse { OperationCode = (byte)m[1], ReturnCode = (short)m[2], Parameters = (Dictionary<byte, object>)m[3] };
                    Call(ref OnResponse, d => d(response));
                }
                break;
            case Msg.Event:
                {
                    byte code = (byte)m[1];
                    object content = m[2];
                    // Only event code 100 with a byte-keyed dictionary reaches OnEvent. Every
                    // other event goes to OnEventCall with senderId always 0, whereas PUN gives
                    // the sending actor's number.
                    if (code == 100 && content is Dictionary<byte, object>)
                    {
                        var data = new EventData { Code = code, Parameters = (Dictionary<byte, object>)content };
                        Call(ref OnEvent, d => d(data));
                    }
                    else Call(ref OnEventCall, d => d(code, content, 0));
                }
                break;
            case Msg.Props:
                {
                    PhotonPlayer p = PlayerOf((int)m[1]);
                    Hashtable props = (Hashtable)m[2];
                    Each(b => b.OnPhotonPlayerPropertiesChanged(new object[] { p, props }));
                }
                break;
            case Msg.PlayerJoined:
                {
                    PhotonPlayer p = PlayerOf((int)m[1]);
                    Each(b => b.OnPhotonPlayerConnected(p));
                }
                break;
            case Msg.PlayerLeft:
                {
                    int actor = (int)m[1];
                    bool dropped = (bool)m[2];
                    PhotonPlayer p = PlayerOf(actor);
                    if (!dropped) players.Remove(actor);
                    Each(b => b.OnPhotonPlayerDisconnected(p));
                    if (dropped) Call(ref OnPlayerStatusChanged, d => d(actor, false));
                }
                break;
            case Msg.Slice:
                {
                    object slice = m[1];
                    Call(ref OnSliceIndexChanged, d => d(slice));
                }
                break;
            case Msg.Pong:
                ping = Math.Max(1, (int)(clock.ElapsedMilliseconds - (long)m[1]));
                break;
        }
    }

    /// <summary>The connection ended without Disconnect (server gone or closed it).</summary>
    private static void Lost(Connection c)
    {
        if (c != conn) return;
        Drop();
        // The cause is always Exception in this stub, whereas PUN reports the cause it detected,
        // such as DisconnectByServerTimeout or DisconnectByClientTimeout.
        Each(b => b.OnConnectionFail(DisconnectCause.Exception));
        Each(b => b.OnDisconnectedFromPhoton());
    }

    private static void Done() { if (pending > 0) pending--; }

    private static PhotonPlayer PlayerOf(int actor)
    {
        PhotonPlayer p;
        if (!players.TryGetValue(actor, out p)) players[actor] = p = new PhotonPlayer { ID = actor };
        return p;
    }

    /// <summary>A PUN callback to every enabled PunBehaviour on an active scene object; an exception is logged.</summary>
    private static void Each(Action<Photon.PunBehaviour> callback)
    {
        // Only PunBehaviour subclasses get the callbacks in this stub, whereas PUN classic sends
        // each callback by name to any script on an active object that has a method of that name.
        foreach (Photon.PunBehaviour b in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
        {
            if (b == null || !b.enabled || !b.gameObject.activeInHierarchy) continue;
            try { callback(b); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }
    }

    /// <summary>Calls each subscriber of a delegate field; subscribers that are destroyed engine objects are dropped first.</summary>
    private static void Call<T>(ref T field, Action<T> invoke) where T : Delegate
    {
        if (field == null) return;
        foreach (Delegate d in field.GetInvocationList())
        {
            UnityEngine.Object target = d.Target as UnityEngine.Object;
            if (!ReferenceEquals(target, null) && target == null) field = (T)Delegate.Remove(field, d);
        }
        if (field == null) return;
        foreach (Delegate d in field.GetInvocationList())
        {
            try { invoke((T)d); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }
    }

    /// <summary>One TCP connection; its reader thread queues the messages for the main thread.</summary>
    private sealed class Connection
    {
        private readonly TcpClient tcp;
        private readonly NetworkStream stream;
        private readonly object sendLock = new object();
        private volatile bool closed;
        public bool Rejoin;

        public Connection(string host, int port)
        {
            tcp = new TcpClient { NoDelay = true };
            try
            {
                // Connecting blocks the calling thread for up to 5000 ms, whereas PUN's
                // ConnectToMaster returns at once and connects in the background.
                if (!tcp.ConnectAsync(host, port).Wait(5000)) throw new IOException("connect timed out");
            }
            catch (AggregateException e)
            {
                tcp.Dispose();
                throw e.InnerException ?? e;
            }
            catch
            {
                tcp.Dispose();
                throw;
            }
            stream = tcp.GetStream();
        }

        public void StartReading()
        {
            new Thread(Read) { IsBackground = true, Name = "Photon stand-in reader" }.Start();
        }

        private void Read()
        {
            try
            {
                object[] m;
                while (!closed && (m = Wire.ReadFrame(stream)) != null)
                {
                    object[] message = m;
                    inbox.Enqueue(() => Handle(this, message));
                }
            }
            catch (Exception e)
            {
                if (!closed) UnityEngine.Debug.LogWarning("PhotonNetwork: connection lost: " + e.Message);
            }
            if (!closed) inbox.Enqueue(() => Lost(this));
        }

        /// <summary>False when the connection is closed or breaks (a value the format cannot carry throws).</summary>
        public bool Send(params object[] message)
        {
            lock (sendLock)
            {
                if (closed) return false;
                try
                {
                    Wire.WriteFrame(stream, message);
                    return true;
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                    return false;
                }
            }
        }

        public void Close()
        {
            closed = true;
            try { tcp.Close(); } catch (Exception) { }
        }
    }
}
