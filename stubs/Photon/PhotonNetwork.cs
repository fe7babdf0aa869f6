// Stand-in for Photon PUN classic 1.x (not the SDK), with the custom members the game's client uses
// (OnEvent, OnResponse, OnError, OnPlayerStatusChanged, OnSliceIndexChanged, ReJoinRoom). For now it
// is not connected to anything: every call does nothing and answers false, no callback is raised,
// and no room is joined.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLobbyStatisticsUpdate() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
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
    public DebugLevel DebugOut;
    public string ServerAddress = "";
    public string GameServerAddress = "";

    public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable) { return false; }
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
    public static Room room { get { return null; } }
    public static bool connected { get { return false; } }
    public static bool connectedAndReady { get { return false; } }
    public static bool offlineMode { get { return false; } }
    public static bool inRoom { get { return room != null; } }
    public static ServerConnection Server { get { return ServerConnection.MasterServer; } }

    public static int GetPing() { return 0; }

    public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion) { return false; }
    public static bool ReconnectAndRejoin() { return false; }
    public static void Disconnect() { }
    public static bool JoinLobby(TypedLobby typedLobby) { return false; }
    public static bool JoinRoom(string roomName) { return false; }
    public static bool ReJoinRoom(string roomName, int sliceIndex) { return false; }
    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return false; }
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return false; }
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType,
        TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers) { return false; }
    public static bool LeaveRoom() { return false; }
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options) { return false; }
}
