// The stand-in of the game's server (not the real one): the invitation to a game with a friend. The
// inviter, in its private room, sends custom operation PRESENT (137) [friend's id, 1]; the server
// queues a push for the friend's device (the OneSignal id that its init sent), which the OneSignal
// stand-in fetches with GET /onesignal/ID, and answers the inviter [seconds to wait, stake], or
// fail ["2"] when the friend has fewer coins than the stake (["1"]: no such friend or device, or no
// room). A friend's id is the server's player number (Player.Number).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace StandIn.Server
{
    public partial class GameServer
    {
        /// <summary>The pushes not yet fetched, by OneSignal id: each {"body", "data": the payload's additional data}.</summary>
        public readonly Dictionary<string, List<object>> Pushes = new Dictionary<string, List<object>>();
    }

    public static class NardiInvite
    {
        public const short Present = 137;
        /// <summary>How long the inviter's screen counts down for the friend.</summary>
        public const int WaitSeconds = 60;

        public static Dictionary<byte, object> Invite(GameServer server, Peer peer, Hashtable data)
        {
            Player me = server.GetOrAddPlayer(peer.UserId);
            int id = data == null ? -1 : Convert.ToInt32(data[(byte)0]);
            Player friend = server.FindPlayer(id);
            Room room = peer.Room;
            if (friend == null || friend.OneSignal.Length == 0 || room == null)
            {
                server.Log("realtime: " + peer + " invites " + id + ": no such friend, device or room");
                return NardiLobby.Answer(Present, false, "1");
            }
            int stake = Convert.ToInt32(room.Properties["C0"]);
            if (friend.Balance < stake)
                return NardiLobby.Answer(Present, false, "2");
            // h: host:port:game; p: maxPlayers:bet:inRoom:name:board (the table of the stake).
            var payload = new Dictionary<string, string>
            {
                { "md", "invite" },
                { "h", "127.0.0.1:" + server.PvpPort + ":Game" },
                { "p", room.MaxPlayers + ":" + stake + ":" + room.Actors.Count + ":" + me.Name.Replace(":", " ") + ":" + Math.Max(0, Array.IndexOf(NardiLobby.Stakes, stake)) },
                { "r", room.Name },
                { "a", me.Avatar }
            };
            List<object> queue;
            if (!server.Pushes.TryGetValue(friend.OneSignal, out queue))
                server.Pushes[friend.OneSignal] = queue = new List<object>();
            queue.Add(new Dictionary<string, object> { { "body", me.Name }, { "data", payload } });
            server.Log("realtime: " + peer + " invites " + friend.Uid + " to " + room.Name);
            return NardiLobby.Answer(Present, true, WaitSeconds.ToString(), stake.ToString());
        }

        /// <summary>The pushes queued for this OneSignal id, as a JSON array; they are then forgotten.</summary>
        public static string Take(GameServer server, string oneSignalId)
        {
            List<object> queue;
            if (!server.Pushes.TryGetValue(oneSignalId, out queue))
                return "[]";
            server.Pushes.Remove(oneSignalId);
            return JsonConvert.SerializeObject(queue);
        }
    }
}
