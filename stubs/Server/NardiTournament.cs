// The stand-in of the game's server (not the real one): the lobby's tournament. One tournament at a
// time sits on one table of the lobby (Table), for Size players who pay Bet each; the lobby lists it
// as "id:bet:prize:joined:size". A player registers with custom operation 138 [table id] and pays
// there; the answer (and, to the players already in, the same answer as event 100) is {0: ok, 1: the
// bracket as the game's TournamentModel JSON, 2: this player's room of the first round, "" until the
// tournament has its players}. Once it has them, the players are paired in order, each pair's room
// is "trn<tournament>_<game>" (the players join it with JoinOrCreateRoom, stake 0, where the room
// plugin plays the game), and a new tournament opens on the table. Later rounds are not played: the
// winner of a game of the first round (marked in the bracket as its index among the players) wins
// the tournament and is paid its prize; a player leaving the game's room is sent the bracket again.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace StandIn.Server
{
    public partial class GameServer
    {
        /// <summary>The tournament open on the lobby's table.</summary>
        public NardiTournament Tournament = new NardiTournament(1);
        /// <summary>The tournaments that have their players, by id.</summary>
        public readonly Dictionary<int, NardiTournament> Tournaments = new Dictionary<int, NardiTournament>();
    }

    public class NardiTournament
    {
        public const short Join = 138;
        /// <summary>The lobby's table (London; the friend game takes the stake of Mexico), the players, the entry fee and the seconds a game waits for its players.</summary>
        public const int Table = 2, Size = 2, Bet = 500, Timer = 90;

        public readonly int Id;
        /// <summary>The players' uids in the order they registered.</summary>
        public readonly List<string> Uids = new List<string>();
        /// <summary>Each game's winner (an index into Uids), -1 until it is played.</summary>
        public readonly int[] Winners = Enumerable.Repeat(-1, Size / 2).ToArray();

        public NardiTournament(int id)
        {
            Id = id;
        }

        /// <summary>The lobby's tournaments field: "id:bet:prize:joined:size".</summary>
        public static string Lobby(GameServer server)
        {
            lock (server.Sync)
                return Table + ":" + Bet + ":" + Bet * Size + ":" + server.Tournament.Uids.Count + ":" + Size;
        }

        /// <summary>Operation 138 [table id]: registers and pays once; a player without the fee, or at another table, is refused.</summary>
        public static Dictionary<byte, object> Register(GameServer server, Peer peer, Hashtable data)
        {
            lock (server.Sync)
            {
                NardiTournament t = server.Tournament;
                Player me = server.GetOrAddPlayer(peer.UserId);
                object table = data == null ? null : data[(byte)0];
                if (table == null || System.Convert.ToInt32(table) != Table || !t.Uids.Contains(me.Uid) && me.Balance < Bet)
                    return NardiLobby.Answer(Join, false);
                if (!t.Uids.Contains(me.Uid))
                {
                    me.Balance -= Bet;
                    t.Uids.Add(me.Uid);
                    server.Log("tournament " + t.Id + ": " + me.Name + " registers (" + t.Uids.Count + "/" + Size + ")");
                }
                if (t.Uids.Count == Size)
                {
                    server.Tournaments[t.Id] = t;
                    server.Tournament = new NardiTournament(t.Id + 1);
                }
                foreach (string uid in t.Uids.Where(u => u != me.Uid))
                    server.PushEvent100(uid, t.Answer(server, uid));
                return t.Answer(server, me.Uid);
            }
        }

        /// <summary>The game of a tournament's room is over: its winner is marked, and paid the prize.</summary>
        public static void End(GameServer server, string room, string winnerUid)
        {
            int game;
            NardiTournament t = Of(server, room, out game);
            if (t == null || t.Winners[game] >= 0)
                return;
            t.Winners[game] = t.Uids.IndexOf(winnerUid);
            Player winner = server.GetOrAddPlayer(winnerUid);
            winner.Balance += Bet * Size;
            server.Log("tournament " + t.Id + ": " + winner.Name + " wins " + Bet * Size);
        }

        /// <summary>A player leaves the room of a tournament's game: event 100 with the bracket as it is now.</summary>
        public static void Left(GameServer server, string room, string uid)
        {
            int game;
            NardiTournament t = Of(server, room, out game);
            if (t != null)
                server.PushEvent100(uid, t.Answer(server, uid));
        }

        /// <summary>The tournament of room "trnT_G" (tournament T, game G), and G; null for another room.</summary>
        private static NardiTournament Of(GameServer server, string room, out int game)
        {
            NardiTournament t;
            game = -1;
            if (!room.StartsWith("trn") || !server.Tournaments.TryGetValue(int.Parse(room.Substring(3).Split('_')[0]), out t))
                return null;
            game = int.Parse(room.Split('_')[1]);
            return t;
        }

        private Dictionary<byte, object> Answer(GameServer server, string uid)
        {
            int me = Uids.IndexOf(uid);
            bool full = Uids.Count == Size;
            var bracket = new
            {
                tounament_id = Id,
                player_count = Size,
                usernames = Uids.Select(u => server.GetOrAddPlayer(u).Name).ToArray(),
                avatars = Uids.Select(u => server.GetOrAddPlayer(u).Avatar ?? "").ToArray(),
                games = Enumerable.Range(0, full ? Size / 2 : 0)
                    .Select(g => new { players = new[] { 2 * g, 2 * g + 1 }, winner = Winners[g], timer = Timer }).ToArray()
            };
            return NardiLobby.Answer(Join, true, JsonConvert.SerializeObject(bracket), full ? "trn" + Id + "_" + me / 2 : "");
        }
    }
}
