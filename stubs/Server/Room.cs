// The stand-in of the game's server (not the real one, and not Photon's server): the realtime part's
// rooms as the room plugin sees them. Everything here is guarded by lock (GameServer.Sync); the
// plugin's callbacks are already called under it.
using System;
using System.Collections.Generic;
using StandIn.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Msg = StandIn.Photon.Wire.Msg;

namespace StandIn.Server
{
    /// <summary>The game's logic of a room ("the room plugin"); GameServer.RoomPlugin makes one per room.</summary>
    public interface IRoomPlugin
    {
        /// <summary>The room was just created, before its creator's OnJoin.</summary>
        void OnCreate(Room room);
        /// <summary>After the joiner got OnJoinedRoom and the others OnPhotonPlayerConnected. rejoin: the actor's kept seat was taken again.</summary>
        void OnJoin(Room room, Actor actor, bool rejoin);
        /// <summary>dropped: connection lost, seat kept (Active false, still in Actors). Not dropped: LeaveRoom, or a kept seat that expired; no longer in Actors.</summary>
        void OnLeave(Room room, Actor actor, bool dropped);
        /// <summary>A client's RaiseEvent.</summary>
        void OnEvent(Room room, Actor actor, byte code, object content);
    }

    /// <summary>The plugin used while GameServer.RoomPlugin is not set: does nothing.</summary>
    public sealed class NullRoomPlugin : IRoomPlugin
    {
        public void OnCreate(Room room) { }
        public void OnJoin(Room room, Actor actor, bool rejoin) { }
        public void OnLeave(Room room, Actor actor, bool dropped) { }
        public void OnEvent(Room room, Actor actor, byte code, object content) { }
    }

    public class Actor
    {
        /// <summary>1..MaxPlayers: the lowest number free when the seat was taken; kept for a rejoin.</summary>
        public int Number;
        public string UserId;
        /// <summary>False while the seat is kept for a dropped connection.</summary>
        public bool Active;
        /// <summary>The player properties set with Room.SetPlayerProperty.</summary>
        public Hashtable Properties = new Hashtable();
        /// <summary>The slice index the client gave with its last ReJoinRoom (-1: none, or unknown as after ReconnectAndRejoin).</summary>
        public int Slice = -1;
        /// <summary>When the connection dropped (GameServer.Now); the seat goes after GameServer.SeatKeepTime.</summary>
        public DateTime DroppedAt;

        internal Peer peer;
        /// <summary>The connection holding the seat; null while dropped.</summary>
        public Peer Peer { get { return peer; } }

        public override string ToString() { return "#" + Number + " " + UserId + (Active ? "" : " (dropped)"); }
    }

    /// <summary>One client connection.</summary>
    public class Peer
    {
        /// <summary>AuthValues.UserId sent on connect (the device uid).</summary>
        public string UserId = "";
        public string Lobby = "";
        /// <summary>The room and seat of this connection, or null.</summary>
        public Room Room;
        public Actor Actor;
        public bool Connected = true;

        internal RealtimeServer.Link link;

        /// <summary>Sends a message in the wire format (Wire.Msg); a lost connection is ignored.</summary>
        internal void Send(params object[] message)
        {
            if (Connected && link != null) link.Send(message);
        }

        public override string ToString() { return UserId; }
    }

    public class Room
    {
        public string Name;
        public int MaxPlayers;
        /// <summary>RoomOptions.CustomRoomProperties, incl. the lobby's C0 (stake) and C1 (friend flag).</summary>
        public Hashtable Properties = new Hashtable();
        /// <summary>The keys of Properties the lobby's SQL filter sees (RoomOptions.CustomRoomPropertiesForLobby).</summary>
        public string[] LobbyProperties = new string[0];
        public string Lobby = "";
        /// <summary>Seated (active or dropped), in actor-number order.</summary>
        public IList<Actor> Actors = new List<Actor>();
        /// <summary>False: no random or name join (a rejoin still works).</summary>
        public bool IsOpen = true;
        /// <summary>For the plugin.</summary>
        public object State;

        public GameServer Server { get; internal set; }
        public IRoomPlugin Plugin { get; internal set; }

        /// <summary>The seat of this actor number, or null.</summary>
        public Actor ActorOf(int number)
        {
            foreach (Actor a in Actors) if (a.Number == number) return a;
            return null;
        }

        /// <summary>
        /// An event to one actor: on the client PhotonNetwork.OnEventCall(code, content, 0), or for
        /// code 100 with a Dictionary&lt;byte, object&gt; content PhotonNetwork.OnEvent. Lost if the actor is dropped.
        /// </summary>
        public void SendEvent(Actor to, byte code, object content)
        {
            lock (Server.Sync)
            {
                if (to != null && to.peer != null) to.peer.Send(Msg.Event, code, content);
            }
        }

        public void SendEventToAll(byte code, object content)
        {
            lock (Server.Sync)
            {
                foreach (Actor a in Actors) SendEvent(a, code, content);
            }
        }

        /// <summary>Sets a player property; every active actor gets OnPhotonPlayerPropertiesChanged([player, {key: value}]).</summary>
        public void SetPlayerProperty(Actor actor, string key, object value)
        {
            lock (Server.Sync)
            {
                actor.Properties[key] = value;
                var changed = new Hashtable();
                changed[key] = value;
                foreach (Actor a in Actors)
                    if (a.peer != null) a.peer.Send(Msg.Props, actor.Number, changed);
            }
        }

        /// <summary>PhotonNetwork.OnSliceIndexChanged((object)slice) on the actor's client.</summary>
        public void SendSliceIndex(Actor to, int slice)
        {
            lock (Server.Sync)
            {
                if (to != null && to.peer != null) to.peer.Send(Msg.Slice, slice);
            }
        }

        /// <summary>PhotonNetwork.OnError(OperationResponse {OperationCode = 253 (RaiseEvent), returnCode, parameters}) on the actor's client.</summary>
        public void SendError(Actor to, short returnCode, Dictionary<byte, object> parameters)
        {
            lock (Server.Sync)
            {
                if (to != null && to.peer != null)
                    to.peer.Send(Msg.Error, (byte)253, returnCode, parameters ?? new Dictionary<byte, object>(), "plugin error");
            }
        }

        public override string ToString() { return Name; }
    }
}
