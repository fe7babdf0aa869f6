// The stand-in of the game's server (not the real one, and not Photon's server): the realtime part
// that the Photon stand-in client (stubs/Photon) talks to over TCP on 127.0.0.1, in the format of
// stubs/Photon/Wire.cs. Master and rooms are one server: lobbies, rooms of up to 2 seats, the SQL
// lobby filter "C0 = n AND C1 = m", join by name, kept seats for dropped actors and rejoin. What
// the game does in a room is the room plugin's (GameServer.RoomPlugin); op 100 is GameServer.CustomOp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using ExitGames.Client.Photon;
using StandIn.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Msg = StandIn.Photon.Wire.Msg;

namespace StandIn.Server
{
    public partial class GameServer
    {
        /// <summary>Makes the plugin of a new room; null (or not set): a plugin that does nothing.</summary>
        public Func<Room, IRoomPlugin> RoomPlugin;
        /// <summary>
        /// Operation 100 from a client (in a room or not): (sender, the short command, the data table)
        /// => the answer's parameters, sent as OperationResponse {OperationCode 100, ReturnCode 0}
        /// to PhotonNetwork.OnResponse; null (or not set): no answer.
        /// </summary>
        public Func<Peer, short, Hashtable, Dictionary<byte, object>> CustomOp;
        /// <summary>How long a dropped actor's seat is kept for a rejoin (measured with Now).</summary>
        public TimeSpan SeatKeepTime = TimeSpan.FromSeconds(120);

        private RealtimeServer realtime;

        /// <summary>Serves the realtime part on 127.0.0.1:pvpPort (0: a free port, see PvpPort) until disposed.</summary>
        public IDisposable StartRealtime(int pvpPort)
        {
            realtime = new RealtimeServer(this, pvpPort);
            return realtime;
        }

        /// <summary>The HTTP API and the realtime part; disposing stops both.</summary>
        public IDisposable Start(int httpPort, int pvpPort)
        {
            IDisposable http = Start(httpPort);
            try { return new Both(http, StartRealtime(pvpPort)); }
            catch { http.Dispose(); throw; }
        }

        /// <summary>The realtime part's port (0 when not started).</summary>
        public int PvpPort { get { return realtime != null ? realtime.Port : 0; } }

        /// <summary>Event 100 (PhotonNetwork.OnEvent) to every connection of this user; false when none.</summary>
        public bool PushEvent100(string userId, Dictionary<byte, object> parameters)
        {
            lock (Sync)
            {
                bool any = false;
                foreach (Peer p in PeersOf(userId))
                {
                    p.Send(Msg.Event, (byte)100, parameters);
                    any = true;
                }
                return any;
            }
        }

        /// <summary>Whether this user has a realtime connection.</summary>
        public bool IsOnline(string userId)
        {
            lock (Sync) return PeersOf(userId).Any();
        }

        /// <summary>The user's connection (the newest if several), or null.</summary>
        public Peer FindPeer(string userId)
        {
            lock (Sync) return PeersOf(userId).LastOrDefault();
        }

        /// <summary>The user's seat (active or kept) and its room, or null.</summary>
        public Actor FindActor(string userId, out Room room)
        {
            lock (Sync)
            {
                room = null;
                if (realtime == null) return null;
                foreach (Room r in realtime.rooms)
                    foreach (Actor a in r.Actors)
                        if (a.UserId == userId) { room = r; return a; }
                return null;
            }
        }

        /// <summary>The room of this name, or null.</summary>
        public Room FindRoom(string name)
        {
            lock (Sync) return realtime == null ? null : realtime.rooms.FirstOrDefault(r => r.Name == name);
        }

        /// <summary>A copy of the list of rooms, oldest first.</summary>
        public List<Room> Rooms
        {
            get { lock (Sync) return realtime == null ? new List<Room>() : new List<Room>(realtime.rooms); }
        }

        private List<Peer> PeersOf(string userId)
        {
            if (realtime == null) return new List<Peer>();
            return realtime.peers.Where(p => p.Connected && p.UserId == userId && userId != null).ToList();
        }

        private sealed class Both : IDisposable
        {
            private readonly IDisposable a, b;
            public Both(IDisposable a, IDisposable b) { this.a = a; this.b = b; }
            public void Dispose() { b.Dispose(); a.Dispose(); }
        }
    }

    internal sealed class RealtimeServer : IDisposable
    {
        // Photon's return codes that the game reads.
        public const short GameIdAlreadyExists = 32766;
        public const short ServerFull = 32762;          // a full or closed room (the code Client.cs turns into BACK_TO_CREATE)
        public const short NoMatchFound = 32760;
        public const short GameIdNotExists = 32758;
        public const short RejoinerNotFound = 32748;   // ReJoinRoom without a kept seat (Client.cs: the room is forgotten)

        private readonly GameServer server;
        private readonly TcpListener listener;
        private readonly Timer sweeper;
        internal readonly List<Room> rooms = new List<Room>();
        internal readonly List<Peer> peers = new List<Peer>();
        private volatile bool disposed;
        private int anonymous;

        public int Port { get; private set; }

        public RealtimeServer(GameServer server, int port)
        {
            this.server = server;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "realtime accept" }.Start();
            sweeper = new Timer(_ => Sweep(), null, 1000, 1000);
        }

        public void Dispose()
        {
            disposed = true;
            sweeper.Dispose();
            listener.Stop();
            lock (server.Sync)
            {
                foreach (Peer p in peers) p.link.Close();
                peers.Clear();
                rooms.Clear();
            }
        }

        private void Accept()
        {
            while (!disposed)
            {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); }
                catch (Exception) { return; } // stopped
                tcp.NoDelay = true;
                var peer = new Peer();
                peer.link = new Link(tcp);
                lock (server.Sync) peers.Add(peer);
                new Thread(() => Serve(peer)) { IsBackground = true, Name = "realtime peer" }.Start();
            }
        }

        private void Serve(Peer peer)
        {
            try
            {
                object[] m;
                while ((m = Wire.ReadFrame(peer.link.Stream)) != null)
                {
                    if (disposed) return;
                    lock (server.Sync) Handle(peer, m);
                }
            }
            catch (Exception e)
            {
                if (!disposed && !peer.link.Closed) server.Log("realtime: " + peer + ": " + e.GetType().Name + ": " + e.Message);
            }
            finally
            {
                peer.link.Close();
                if (!disposed) lock (server.Sync) Dropped(peer);
            }
        }

        private void Handle(Peer peer, object[] m)
        {
            switch ((byte)m[0])
            {
                case Msg.Hello:
                    peer.UserId = string.IsNullOrEmpty((string)m[1]) ? "anonymous" + (++anonymous) : (string)m[1];
                    server.Log("realtime: connect " + peer.UserId);
                    peer.Send(Msg.Welcome);
                    break;
                case Msg.JoinLobby:
                    peer.Lobby = (string)m[1] ?? "";
                    peer.Send(Msg.JoinedLobby, peer.Lobby);
                    break;
                case Msg.Create:
                    Create(peer, (string)m[1], (string)m[2], (byte)m[3], (Hashtable)m[4], (string[])m[5], (bool)m[6]);
                    break;
                case Msg.Join:
                    Join(peer, (string)m[1], (bool)m[2], (int)m[3]);
                    break;
                case Msg.JoinRandom:
                    JoinRandom(peer, (string)m[1], (string)m[2], (Hashtable)m[3], (byte)m[4]);
                    break;
                case Msg.Leave:
                    Leave(peer);
                    peer.Send(Msg.Left);
                    break;
                // Unlike Photon, which by default passes a RaiseEvent on to the room's other
                // actors, this stub hands the event only to the room plugin, so other clients
                // receive it only if the plugin sends it on.
                case Msg.Raise:
                    if (peer.Actor != null)
                    {
                        Room room = peer.Room;
                        Actor actor = peer.Actor;
                        byte code = (byte)m[1];
                        object content = m[2];
                        Call(room, p => p.OnEvent(room, actor, code, content));
                    }
                    break;
                case Msg.Op:
                    Operation(peer, (byte)m[1], (Dictionary<byte, object>)m[2]);
                    break;
                case Msg.Ping:
                    peer.Send(Msg.Pong, m[1]);
                    break;
            }
        }

        private void Operation(Peer peer, byte op, Dictionary<byte, object> parameters)
        {
            // Every operation code but 100 is answered with ReturnCode 0 and no parameters and is
            // otherwise ignored, so nothing such an operation asks for takes effect, where Photon
            // would carry it out.
            if (op != 100)
            {
                peer.Send(Msg.Response, op, (short)0, new Dictionary<byte, object>());
                return;
            }
            // {201: (short)command, 202: data table, 203: int[1]}: found by their types.
            short code = 0;
            Hashtable data = null;
            foreach (object v in parameters.Values)
            {
                if (v is short) code = (short)v;
                else if (v is Hashtable && data == null) data = (Hashtable)v;
            }
            if (server.CustomOp == null) return;
            Dictionary<byte, object> answer;
            try { answer = server.CustomOp(peer, code, data); }
            catch (Exception e)
            {
                server.Log("realtime: op 100 " + code + " from " + peer + " failed: " + e);
                return;
            }
            if (answer != null) peer.Send(Msg.Response, (byte)100, (short)0, answer);
        }

        private void Create(Peer peer, string name, string lobby, byte maxPlayers, Hashtable props, string[] lobbyProps, bool joinIfExists)
        {
            Room existing = string.IsNullOrEmpty(name) ? null : rooms.FirstOrDefault(r => r.Name == name);
            if (existing != null)
            {
                if (joinIfExists) Join(peer, name, false, -1);
                else Error(peer, OperationCode.CreateGame, GameIdAlreadyExists, "A game with the name " + name + " exists");
                return;
            }
            if (peer.Room != null) Leave(peer);
            // Photon accepts any MaxPlayers byte and takes 0 as no limit, but here any value
            // outside 1..2, 0 included, becomes 2.
            var room = new Room
            {
                Name = string.IsNullOrEmpty(name) ? Guid.NewGuid().ToString() : name,
                MaxPlayers = maxPlayers >= 1 && maxPlayers <= 2 ? maxPlayers : 2,
                Properties = props ?? new Hashtable(),
                LobbyProperties = lobbyProps ?? new string[0],
                Lobby = lobby ?? "",
                Server = server
            };
            IRoomPlugin plugin = null;
            try { plugin = server.RoomPlugin != null ? server.RoomPlugin(room) : null; }
            catch (Exception e) { server.Log("realtime: the room plugin of " + room.Name + " failed: " + e); }
            room.Plugin = plugin ?? new NullRoomPlugin();
            rooms.Add(room);
            server.Log("realtime: " + peer + " creates room " + room.Name + " " + room.Properties.ToStringFull());
            Call(room, p => p.OnCreate(room));
            Seat(peer, room, true);
        }

        private void Join(Peer peer, string name, bool rejoin, int slice)
        {
            Room room = rooms.FirstOrDefault(r => r.Name == name);
            if (room == null)
            {
                Error(peer, OperationCode.JoinGame, GameIdNotExists, "Game " + name + " does not exist");
                return;
            }
            Actor seat = room.Actors.FirstOrDefault(a => a.UserId == peer.UserId);
            if (seat != null) Reseat(peer, room, seat, slice);
            else if (rejoin) Error(peer, OperationCode.JoinGame, RejoinerNotFound, "No seat of " + peer + " in " + name);
            else if (!room.IsOpen || room.Actors.Count >= room.MaxPlayers) Error(peer, OperationCode.JoinGame, ServerFull, "Game " + name + " is full or closed");
            else Seat(peer, room, false);
        }

        private void JoinRandom(Peer peer, string lobby, string filter, Hashtable expected, byte maxPlayers)
        {
            if (peer.Room != null) Leave(peer);
            Room room = rooms.FirstOrDefault(r => r.Lobby == (lobby ?? "") && r.IsOpen && r.Actors.Count < r.MaxPlayers
                && (maxPlayers == 0 || r.MaxPlayers == maxPlayers)
                && !r.Actors.Any(a => a.UserId == peer.UserId)
                && Matches(r, filter) && Contains(r.Properties, expected));
            if (room == null) peer.Send(Msg.RandomFailed, NoMatchFound, "No match found");
            else Seat(peer, room, false);
        }

        /// <summary>A new seat with the lowest free number.</summary>
        private void Seat(Peer peer, Room room, bool created)
        {
            if (peer.Room != null) Leave(peer);
            // Photon gives each new actor in a room a number higher than any given before and
            // never reuses one, but this stub reuses the lowest free number: if #1 leaves a room
            // holding #1 and #2, the next joiner becomes #1 again.
            int number = 1;
            while (room.ActorOf(number) != null) number++;
            var actor = new Actor { Number = number, UserId = peer.UserId, Active = true, peer = peer };
            int at = 0;
            while (at < room.Actors.Count && room.Actors[at].Number < number) at++;
            room.Actors.Insert(at, actor);
            peer.Room = room;
            peer.Actor = actor;
            server.Log("realtime: " + peer + " joins " + room.Name + " as #" + number);
            peer.Send(Msg.Joined, room.Name, number, created, Others(room, actor));
            foreach (Actor a in room.Actors)
                if (a != actor && a.peer != null) a.peer.Send(Msg.PlayerJoined, number, false);
            Call(room, p => p.OnJoin(room, actor, false));
        }

        /// <summary>The user's kept (or active) seat taken by this connection.</summary>
        private void Reseat(Peer peer, Room room, Actor actor, int slice)
        {
            if (peer.Room != null && peer.Room != room) Leave(peer);
            Peer old = actor.peer;
            if (old != null && old != peer)
            {
                old.Room = null;
                old.Actor = null;
            }
            actor.Active = true;
            actor.peer = peer;
            actor.Slice = slice;
            peer.Room = room;
            peer.Actor = actor;
            server.Log("realtime: " + peer + " rejoins " + room.Name + " as #" + actor.Number + " (slice " + slice + ")");
            peer.Send(Msg.Joined, room.Name, actor.Number, false, Others(room, actor));
            if (old == null)
                foreach (Actor a in room.Actors)
                    if (a != actor && a.peer != null) a.peer.Send(Msg.PlayerJoined, actor.Number, true);
            Call(room, p => p.OnJoin(room, actor, true));
        }

        private static int[] Others(Room room, Actor actor)
        {
            return room.Actors.Where(a => a != actor).Select(a => a.Number).ToArray();
        }

        /// <summary>LeaveRoom: the seat is given up.</summary>
        private void Leave(Peer peer)
        {
            Room room = peer.Room;
            Actor actor = peer.Actor;
            peer.Room = null;
            peer.Actor = null;
            if (room == null || actor == null || actor.peer != peer) return;
            actor.Active = false;
            actor.peer = null;
            room.Actors.Remove(actor);
            server.Log("realtime: " + peer + " leaves " + room.Name);
            foreach (Actor a in room.Actors)
                if (a.peer != null) a.peer.Send(Msg.PlayerLeft, actor.Number, false);
            Call(room, p => p.OnLeave(room, actor, false));
            if (room.Actors.Count == 0) Remove(room);
        }

        /// <summary>The connection ended: the seat is kept for SeatKeepTime.</summary>
        private void Dropped(Peer peer)
        {
            peer.Connected = false;
            peers.Remove(peer);
            Room room = peer.Room;
            Actor actor = peer.Actor;
            peer.Room = null;
            peer.Actor = null;
            server.Log("realtime: disconnect " + peer);
            if (room == null || actor == null || actor.peer != peer) return;
            actor.Active = false;
            actor.peer = null;
            actor.DroppedAt = server.Now();
            server.Log("realtime: " + peer + " dropped from " + room.Name + ", seat #" + actor.Number + " kept");
            foreach (Actor a in room.Actors)
                if (a.peer != null) a.peer.Send(Msg.PlayerLeft, actor.Number, true);
            Call(room, p => p.OnLeave(room, actor, true));
        }

        /// <summary>Every second: kept seats older than SeatKeepTime go (OnLeave, not dropped), then rooms left empty.</summary>
        private void Sweep()
        {
            if (disposed) return;
            lock (server.Sync)
            {
                DateTime now = server.Now();
                foreach (Room room in rooms.ToArray())
                {
                    foreach (Actor actor in room.Actors.ToArray())
                    {
                        if (actor.Active || actor.peer != null || now - actor.DroppedAt < server.SeatKeepTime) continue;
                        room.Actors.Remove(actor);
                        server.Log("realtime: the kept seat #" + actor.Number + " of " + actor.UserId + " in " + room.Name + " expired");
                        Call(room, p => p.OnLeave(room, actor, false));
                    }
                    if (room.Actors.Count == 0) Remove(room);
                }
            }
        }

        private void Remove(Room room)
        {
            if (rooms.Remove(room)) server.Log("realtime: room " + room.Name + " removed");
        }

        private void Error(Peer peer, byte op, short code, string message)
        {
            server.Log("realtime: " + peer + ": " + message);
            peer.Send(Msg.Error, op, code, new Dictionary<byte, object>(), message);
        }

        /// <summary>A plugin callback; its exception is logged, not passed on.</summary>
        private void Call(Room room, Action<IRoomPlugin> callback)
        {
            try { callback(room.Plugin); }
            catch (Exception e) { server.Log("realtime: the room plugin of " + room.Name + " failed: " + e); }
        }

        // ---------------------------------------------------------------- the lobby's SQL filter

        private static readonly Regex Term = new Regex(@"^\s*(\w+)\s*=\s*(-?\d+|'[^']*')\s*$");

        /// <summary>"C0 = 50 AND C1 = 0" against the room's lobby properties; only "key = int" and "key = 'text'" terms.</summary>
        private bool Matches(Room room, string filter)
        {
            if (string.IsNullOrWhiteSpace(filter)) return true;
            // Photon's SQL lobby takes fuller expressions, such as OR, comparisons other than "="
            // and parentheses, but this stub reads only "=" terms joined by AND, and any other
            // filter matches no room.
            foreach (string term in Regex.Split(filter, @"\s+AND\s+", RegexOptions.IgnoreCase))
            {
                Match m = Term.Match(term);
                if (!m.Success)
                {
                    server.Log("realtime: the lobby filter \"" + filter + "\" is not understood");
                    return false;
                }
                string key = m.Groups[1].Value;
                string literal = m.Groups[2].Value;
                object value = Array.IndexOf(room.LobbyProperties, key) >= 0 ? room.Properties[key] : null;
                if (value == null) return false;
                if (literal.StartsWith("'"))
                {
                    if (value.ToString() != literal.Substring(1, literal.Length - 2)) return false;
                }
                else if (!(value is byte || value is short || value is int || value is long) || Convert.ToInt64(value) != long.Parse(literal))
                    return false;
            }
            return true;
        }

        private static bool Contains(Hashtable props, Hashtable expected)
        {
            if (expected == null) return true;
            foreach (KeyValuePair<object, object> p in (Dictionary<object, object>)expected)
                if (!Equals(props[p.Key], p.Value)) return false;
            return true;
        }

        // ---------------------------------------------------------------- a connection

        internal sealed class Link
        {
            private readonly TcpClient tcp;
            private readonly object sendLock = new object();
            public readonly NetworkStream Stream;
            public volatile bool Closed;

            public Link(TcpClient tcp)
            {
                this.tcp = tcp;
                Stream = tcp.GetStream();
            }

            /// <summary>A broken connection is closed (its reader then drops the peer); a value the format cannot carry throws.</summary>
            public void Send(object[] message)
            {
                lock (sendLock)
                {
                    if (Closed) return;
                    try { Wire.WriteFrame(Stream, message); }
                    catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { Close(); }
                }
            }

            public void Close()
            {
                Closed = true;
                try { tcp.Close(); } catch (Exception) { }
            }
        }
    }
}
