// The stand-in of the game's server (not the real one): the friends and the mail of the lobby, as
// custom operations (Photon operation 100). The mail list holds the new mails, those not yet read
// or answered, newest first. A friend request is a mail to the other player; its
// answer makes the two friends (both ways), or puts the asker on the blacklist.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace StandIn.Server
{
    public static class NardiFriends
    {
        public const short MailList = 132, MailRead = 133, FriendRequestAnswer = 134, FromGame = 135, Change = 136, FriendList = 140;

        // FriendOnlineStatus and MsgId of the game.
        const int Offline = 0, InGame = 1, InLobby = 2, FriendRequest = 1;
        // The answers to a friend request (FriendInviteAction), from a game (135) and to a friend (136).
        const int Confirm = 1, Block = 2, Add = 0, Remove = 0, Unblock = 2;

        /// <summary>The answer's parameters, or null: no answer.</summary>
        public static Dictionary<byte, object> Operation(GameServer server, Peer peer, short code, Hashtable data)
        {
            Player me = server.GetOrAddPlayer(peer.UserId);
            lock (server.Sync)
            {
                switch (code)
                {
                    case MailList:
                        return NardiLobby.Answer(code, true, JsonConvert.SerializeObject(new { mails = me.Mails.Where(m => !m.Read).Reverse().Select(m => new
                        {
                            id = m.Id, msg_id = m.MsgId, username = m.Username, avatar = m.Avatar, title = m.Title, text = m.Text
                        }) }));
                    case MailRead:
                        int[] ids = data[(byte)0] as int[] ?? new int[0];
                        foreach (Mail m in me.Mails.Where(m => ids.Contains(m.Id)))
                            m.Read = true;
                        return null;
                    case FriendRequestAnswer:
                        Answer(server, me, Convert.ToInt32(data[(byte)0]), Convert.ToInt32(data[(byte)1]));
                        return null;
                    case FromGame:
                        Actor seat = peer.Room == null ? null : peer.Room.ActorOf(Convert.ToInt32(data[(byte)1]));
                        Player other = seat == null || seat.UserId == me.Uid ? null : server.GetOrAddPlayer(seat.UserId);
                        if (other == null)
                            return null;
                        if (Convert.ToInt32(data[(byte)0]) == Add)
                            Ask(server, me, other);
                        else
                            SetBlocked(me, other);
                        return null;
                    case Change:
                        Player friend = server.FindPlayer(Convert.ToInt32(data[(byte)0]));
                        int action = Convert.ToInt32(data[(byte)1]);
                        if (friend == null)
                            return NardiLobby.Answer(code, false);
                        if (action == Remove)
                        {
                            me.Friends.Remove(friend.Uid);
                            friend.Friends.Remove(me.Uid);
                        }
                        else if (action == Unblock)
                            me.Ignore.Remove(friend.Uid);
                        return NardiLobby.Answer(code, true, action.ToString(), friend.Number.ToString());
                    case FriendList:
                        List<Friend> friends = Models(server, me.Friends);
                        return NardiLobby.Answer(code, true, JsonConvert.SerializeObject(new
                        {
                            friends_online = friends.Where(f => f.status != Offline),
                            friends_offline = friends.Where(f => f.status == Offline),
                            ignore = Models(server, me.Ignore)
                        }));
                }
            }
            return null;
        }

        /// <summary>A friend request from asker: a mail to other, unless they are friends already,
        /// one is waiting, or other has blocked asker.</summary>
        private static void Ask(GameServer server, Player asker, Player other)
        {
            if (asker.Friends.Contains(other.Uid) || other.Ignore.Contains(asker.Uid)
                || other.Mails.Any(m => m.MsgId == FriendRequest && m.FromUid == asker.Uid))
                return;
            server.AddMail(other, new Mail
            {
                MsgId = FriendRequest, FromUid = asker.Uid, Username = asker.Name, Avatar = asker.Avatar,
                Title = "FRIEND REQUEST", Text = asker.Name + " wants to be your friend."
            });
            server.Log("friend request " + asker.Uid + " -> " + other.Uid);
        }

        /// <summary>The answer to the friend request of this mail id: it leaves the mailbox.</summary>
        private static void Answer(GameServer server, Player me, int mailId, int answer)
        {
            Mail mail = me.Mails.FirstOrDefault(m => m.Id == mailId && m.MsgId == FriendRequest);
            Player asker;
            if (mail == null || !server.Players.TryGetValue(mail.FromUid, out asker))
                return;
            me.Mails.Remove(mail);
            if (answer == Confirm)
            {
                me.Ignore.Remove(asker.Uid);
                me.Friends.Add(asker.Uid);
                asker.Friends.Add(me.Uid);
            }
            else if (answer == Block)
                SetBlocked(me, asker);
            server.Log("friend request " + asker.Uid + " -> " + me.Uid + ": " + answer);
        }

        /// <summary>other goes on me's blacklist, and the two are no longer friends.</summary>
        private static void SetBlocked(Player me, Player other)
        {
            me.Ignore.Add(other.Uid);
            me.Friends.Remove(other.Uid);
            other.Friends.Remove(me.Uid);
        }

        /// <summary>FriendModels of these players: in a game while one holds a seat, in the lobby while
        /// connected.</summary>
        private static List<Friend> Models(GameServer server, IEnumerable<string> uids)
        {
            Room room;
            return uids.Where(server.Players.ContainsKey).Select(u => server.Players[u]).Select(p => new Friend
            {
                status = server.FindActor(p.Uid, out room) != null ? InGame : server.IsOnline(p.Uid) ? InLobby : Offline,
                id = p.Number, username = p.Name, avatar = p.Avatar
            }).ToList();
        }

        private class Friend
        {
            public int status, id;
            public string username, avatar;
        }
    }
}
