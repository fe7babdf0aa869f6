// The stand-in of the game's server (not the real one): the custom operations (Photon operation 100)
// that the lobby of the online game sends. An answer is {201: (short)command, 202: {0: ok, 1..:
// strings}}, which the client reads as the command's strings.
using System.Collections.Generic;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace StandIn.Server
{
    public static class NardiLobby
    {
        /// <summary>The lobby's tables, in the order of the game's list (Moscow first): stake and level.</summary>
        public static readonly int[] Stakes = { 50, 100, 250, 500, 1000, 2500, 5000, 10000, 25000, 50000, 100000, 250000 };
        public static readonly int[] Levels = { 1, 1, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

        const short CountPlayers = 130;

        /// <summary>The answer's parameters, or null: no answer.</summary>
        public static Dictionary<byte, object> Operation(GameServer server, Peer peer, short code, Hashtable data)
        {
            switch (code)
            {
                case CountPlayers:
                    return Lobby(server, server.GetOrAddPlayer(peer.UserId));
                case NardiFriends.MailList:
                case NardiFriends.MailRead:
                case NardiFriends.FriendRequestAnswer:
                case NardiFriends.FromGame:
                case NardiFriends.Change:
                case NardiFriends.FriendList:
                    return NardiFriends.Operation(server, peer, code, data);
                case NardiTournament.Join:
                    return NardiTournament.Register(server, peer, data);
                case NardiInvite.Present:
                    return NardiInvite.Invite(server, peer, data);
            }
            server.Log("realtime: op " + code + " from " + peer + " is not served");
            return null;
        }

        /// <summary>
        /// The lobby: the balance, the experience, each table as "id:stake:level:players" and the
        /// tournament (NardiTournament.cs).
        /// </summary>
        private static Dictionary<byte, object> Lobby(GameServer server, Player me)
        {
            List<Room> rooms = server.Rooms;
            string tables = string.Join(",", Stakes.Select((stake, id) => id + ":" + stake + ":" + Levels[id] + ":"
                + rooms.Where(r => r.Properties["C0"] is int && (int)r.Properties["C0"] == stake).Sum(r => r.Actors.Count)));
            return Answer(CountPlayers, true, me.Balance.ToString(), "", me.Exp.ToString(), tables, NardiTournament.Lobby(server));
        }

        public static Dictionary<byte, object> Answer(short code, bool ok, params string[] payload)
        {
            var data = new Hashtable();
            data[(byte)0] = ok;
            for (int i = 0; i < payload.Length; i++)
                data[(byte)(i + 1)] = payload[i];
            return new Dictionary<byte, object> { { 201, code }, { 202, data } };
        }
    }
}
