// The stand-in of the game's server (not the real one): the room plugin of an online game of long
// Nardi between two players. It hears the clients' commands (Client.RaiseEvent "N|a|b" arrives as
// event DATA {0: (byte)N, 1: {0: "a", 1: "b"}}) and answers with event DATA {0: (short)answer,
// 1: {0: id, 1: ok, 2..: strings}}, the answer numbers of the client's TypeAnswer. It matches the
// two seats' names, takes the ready marks, deals the dice, relays the turns (each player plays
// White from point 0 on its own board, so a move is turned half the board round for the other),
// the doubles, the chat and the rematch, ends the game when a player has borne off all 15 chips or
// resigned, dropped or refused a double, and settles the balances and experience in the players'
// data (and a tournament's game in its tournament, NardiTournament.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace StandIn.Server
{
    public partial class GameServer
    {
        /// <summary>How long a game waits for a dropped player to come back before the other wins.</summary>
        public TimeSpan DropWaitTime = TimeSpan.FromSeconds(40);
        /// <summary>The dice of the online games.</summary>
        public Random Dice = new Random();

        public GameServer()
        {
            RoomPlugin = room => new NardiRoom(this, room);
            CustomOp = (peer, code, data) => NardiLobby.Operation(this, peer, code, data);
        }
    }

    public class NardiRoom : IRoomPlugin
    {
        /// <summary>The event of the game's commands, both ways (TypeQuery.DATA).</summary>
        public const byte Data = 199;

        // The client's commands (TypeQuery and the literal numbers of its logics).
        const int RoomReconnect = 4, LeaveSearch = 5, Rematch = 6, Ready = 9, EndTurn = 13, OfferDouble = 14,
            AnswerDouble = 15, ResendAll = 30, ResendTurn = 33, ResendRequest = 34, ResendResponse = 35,
            GameStat = 55, Chat = 111;

        // The answers (TypeAnswer): to a command with its number, the room's own from 260.
        const short RematchAnswer = 6, ReadyAnswer = 9, RoomReconnected = 4, TurnDelivered = 13,
            DoubleRequest = 14, DoubleResponse = 15, GameStatAnswer = 55, ChatMsg = 111,
            OpponentNames = 260, PlayersStat = 261, PlayersReady = 262, GameInit = 263, NextTurn = 264,
            GameOver = 265, RematchInvite = 266;

        // The kinds of a game's end (the client's GameResultState by kind) and of the history's entry.
        const int KindPlain = 0, KindMars = 1;
        const int HistPlain = 0, HistResign = 1, HistTimeout = 2, HistMars = 3, HistRejected = 5;

        private readonly GameServer server;
        private readonly Room room;
        private readonly bool[] ready = new bool[2], rematch = new bool[2];
        private readonly int[] off = new int[2];
        private readonly Dictionary<short, Hashtable>[] last = { new Dictionary<short, Hashtable>(), new Dictionary<short, Hashtable>() };
        private readonly List<Hashtable>[] missed = { new List<Hashtable>(), new List<Hashtable>() };
        /// <summary>The seats' players, kept after a leave for the game's settling.</summary>
        private readonly string[] uids = new string[2];
        private bool playing, over, offered;
        private int toMove, multi = 1, cube = -1, offerer;
        private Timer dropTimer;

        public NardiRoom(GameServer server, Room room)
        {
            this.server = server;
            this.room = room;
        }

        /// <summary>The room's stake: the lobby's C0.</summary>
        private int Stake
        {
            get { object c0 = room.Properties["C0"]; return c0 == null ? 0 : Convert.ToInt32(c0); }
        }

        private static int Seat(Actor actor) { return actor.Number - 1; }

        private Actor ActorAt(int seat) { return room.ActorOf(seat + 1); }

        private Player PlayerAt(int seat)
        {
            return uids[seat] == null ? null : server.GetOrAddPlayer(uids[seat]);
        }

        public void OnCreate(Room room)
        {
        }

        public void OnJoin(Room room, Actor actor, bool rejoin)
        {
            int me = Seat(actor);
            if (rejoin)
            {
                if (dropTimer != null) dropTimer.Dispose();
                dropTimer = null;
                foreach (Hashtable m in missed[me]) room.SendEvent(actor, Data, m);
                missed[me].Clear();
                return;
            }
            missed[me].Clear();
            uids[me] = actor.UserId;
            if (room.Actors.Count == 2 && !playing)
            {
                Array.Clear(ready, 0, 2);
                Introduce();
            }
        }

        public void OnLeave(Room room, Actor actor, bool dropped)
        {
            int me = Seat(actor);
            if (playing)
            {
                if (!dropped)
                    End(1 - me, 2 * Stake * multi, KindMars, HistResign);
                else if (dropTimer == null)
                    dropTimer = new Timer(_ => DropWaited(actor), null, server.DropWaitTime, Timeout.InfiniteTimeSpan);
                return;
            }
            if (!dropped)
            {
                if (over)
                    NardiTournament.Left(server, room.Name, actor.UserId);
                uids[me] = null;
                Array.Clear(ready, 0, 2);
                Array.Clear(rematch, 0, 2);
            }
        }

        private void DropWaited(Actor actor)
        {
            lock (server.Sync)
            {
                dropTimer = null;
                if (playing && !actor.Active)
                    End(1 - Seat(actor), Stake * multi, KindPlain, HistTimeout);
            }
        }

        public void OnEvent(Room room, Actor actor, byte code, object content)
        {
            Hashtable table = content as Hashtable;
            if (code != Data || table == null)
                return;
            int cmd = Convert.ToInt32(table[(byte)0]);
            Hashtable data = table[(byte)1] as Hashtable ?? new Hashtable();
            string[] a = new string[data.Count];
            for (int i = 0; i < a.Length; i++)
                a[i] = data[(byte)i] as string ?? "";
            int me = Seat(actor);
            switch (cmd)
            {
                case Ready:
                    if (playing || room.Actors.Count < 2) break;
                    ready[me] = true;
                    Send(me, ReadyAnswer, true);
                    SendBoth(PlayersReady, true, Flags());
                    if (ready[0] && ready[1])
                        Start();
                    break;
                case LeaveSearch:
                    ready[me] = false;
                    SendBoth(PlayersReady, true, Flags());
                    break;
                case EndTurn:
                    if (playing && !offered && me == toMove)
                        Turn(me, a.Length > 0 ? a[0] : "");
                    break;
                case OfferDouble:
                    if (playing && !offered && me == toMove && (cube < 0 || cube == me) && multi < 64)
                    {
                        offered = true;
                        offerer = me;
                        SendBoth(DoubleRequest, true, (1 - me).ToString(), (multi * 2).ToString(), me.ToString(), Balances(":"));
                    }
                    break;
                case AnswerDouble:
                    if (!playing || !offered || me == offerer) break;
                    offered = false;
                    if (a.Length > 0 && a[0] == "1")
                    {
                        multi *= 2;
                        cube = me;
                        SendBoth(DoubleResponse, true, "1", multi.ToString(), cube.ToString(), Balances(":"), (2 * Stake * multi).ToString());
                    }
                    else
                        End(offerer, Stake * multi, KindPlain, HistRejected);
                    break;
                case Chat:
                    for (int seat = 0; seat < 2; seat++)
                        if (over)
                            Send(seat, ChatMsg, true, me.ToString(), seat.ToString(), a.Length > 0 ? a[0] : "");
                        else
                            Send(seat, ChatMsg, true, me.ToString(), a.Length > 0 ? a[0] : "");
                    break;
                case GameStat:
                    Send(me, GameStatAnswer, true, Stats());
                    break;
                case Rematch:
                    AskRematch(me);
                    break;
                case RoomReconnect:
                    Send(me, RoomReconnected, true);
                    break;
                case ResendAll:
                case ResendTurn:
                    Resend(me, NextTurn);
                    break;
                case ResendRequest:
                    Resend(me, DoubleRequest);
                    break;
                case ResendResponse:
                    Resend(me, DoubleResponse);
                    break;
            }
        }

        /// <summary>The names and avatars, and the statistics, of both seats.</summary>
        private void Introduce()
        {
            SendBoth(OpponentNames, true, string.Join(",", Enumerable.Range(0, 2).Select(s => Clean(PlayerAt(s).Name))),
                string.Join(",", Enumerable.Range(0, 2).Select(s => PlayerAt(s).Avatar ?? "")));
            SendBoth(PlayersStat, true, Stats());
        }

        private static string Clean(string name)
        {
            return string.IsNullOrEmpty(name) ? "Player" : name.Replace(",", " ");
        }

        /// <summary>Rows "seat0,seat1": experience, balance, rank, won/lost, plays since.</summary>
        private string[] Stats()
        {
            Player[] p = { PlayerAt(0), PlayerAt(1) };
            Func<Func<Player, object>, string> row = f => string.Join(",", p.Select(x => x == null ? "0" : f(x).ToString()));
            return new[]
            {
                row(x => x.Exp), row(x => x.Balance), row(x => Rank(x)),
                row(x => x.History.Count(h => h.Win) + "/" + x.History.Count(h => !h.Win)),
                row(x => x.History.Count > 0 ? x.History[0].Date.Split(' ')[0] : server.Now().ToString("dd.MM.yyyy"))
            };
        }

        /// <summary>The place on the leaderboard (by score, then age).</summary>
        private int Rank(Player p)
        {
            return 1 + server.Players.Values.Count(x => x.Score > p.Score || x.Score == p.Score && x.Number < p.Number);
        }

        private string Flags()
        {
            return (ready[0] ? "1" : "0") + (ready[1] ? "1" : "0");
        }

        private string Balances(string separator)
        {
            return string.Join(separator, Enumerable.Range(0, 2).Select(s => PlayerAt(s) == null ? "0" : PlayerAt(s).Balance.ToString()));
        }

        /// <summary>
        /// A new game: the first roll (two different dice, the higher one the starter's), the
        /// starter's dice, the turn's timeout and the players' overtime ("seat0:seat1").
        /// </summary>
        private void Start()
        {
            playing = true;
            over = offered = false;
            multi = 1;
            cube = -1;
            Array.Clear(ready, 0, 2);
            Array.Clear(rematch, 0, 2);
            Array.Clear(off, 0, 2);
            room.IsOpen = false;
            int first = server.Dice.Next(1, 7), second = first;
            while (second == first)
                second = server.Dice.Next(1, 7);
            toMove = server.Dice.Next(2);
            foreach (Actor a in room.Actors)
                room.SetPlayerProperty(a, "balance", server.GetOrAddPlayer(a.UserId).Balance);
            SendBoth(GameInit, true, first.ToString() + second, Roll(), toMove.ToString(), "40", "60:60");
            server.Log("nardi: game in " + room.Name + ", seat " + toMove + " starts");
        }

        private string Roll()
        {
            return server.Dice.Next(1, 7).ToString() + server.Dice.Next(1, 7);
        }

        /// <summary>
        /// A turn's moves "OOnn..." (from, to; 24 is borne off) as its player played them; the other
        /// seat gets them on its own board, half the board round (and its borne-off point 25).
        /// </summary>
        private void Turn(int me, string moves)
        {
            Send(me, TurnDelivered, true);
            string turned = "";
            for (int i = 0; i + 4 <= moves.Length; i += 4)
            {
                int from = int.Parse(moves.Substring(i, 2)), to = int.Parse(moves.Substring(i + 2, 2));
                if (to >= 24)
                    off[me]++;
                turned += Other(from).ToString("D2") + Other(to).ToString("D2");
            }
            if (off[me] >= 15)
            {
                bool mars = off[1 - me] == 0;
                End(me, Stake * multi * (mars ? 2 : 1), mars ? KindMars : KindPlain, mars ? HistMars : HistPlain);
                return;
            }
            toMove = 1 - me;
            string dice = Roll();
            Send(me, NextTurn, true, dice, toMove.ToString(), moves);
            Send(1 - me, NextTurn, true, dice, toMove.ToString(), turned);
        }

        private static int Other(int point)
        {
            return point >= 24 ? 25 : (point + 12) % 24;
        }

        /// <summary>
        /// The game's end: the winner takes the amount from the loser. Both hear the winner, the
        /// kind, the amounts, the balances, the ranks and the experience gained.
        /// </summary>
        private void End(int winner, int amount, int kind, int history)
        {
            playing = offered = false;
            over = true;
            if (dropTimer != null) dropTimer.Dispose();
            dropTimer = null;
            int[] xp = { 0, 0 };
            for (int seat = 0; seat < 2; seat++)
            {
                Player p = PlayerAt(seat), other = PlayerAt(1 - seat);
                if (p == null) continue;
                bool won = seat == winner;
                p.Balance += won ? amount : -amount;
                xp[seat] = won ? 10 : 2;
                p.Exp += xp[seat];
                server.AddHistory(p.Uid, new HistoryEntry
                {
                    Result = history, Win = won, Bet = Stake, WinAmount = won ? amount : -amount,
                    Username = other == null ? "" : other.Name
                });
            }
            NardiTournament.End(server, room.Name, uids[winner]);
            Player[] ps = { PlayerAt(0), PlayerAt(1) };
            SendBoth(GameOver, true, winner.ToString(), "", kind.ToString(), amount.ToString(), amount.ToString(), "", "",
                Balances(","), string.Join(",", ps.Select(p => p == null ? "0" : Rank(p).ToString())), string.Join(",", xp));
            foreach (Actor a in room.Actors)
                room.SetPlayerProperty(a, "balance", server.GetOrAddPlayer(a.UserId).Balance);
            server.Log("nardi: game over in " + room.Name + ", seat " + winner + " wins " + amount);
        }

        /// <summary>
        /// A rematch asked for: the first to ask waits (the other is invited), the second starts the
        /// new game; a player who cannot pay the stake, or alone, is refused.
        /// </summary>
        private void AskRematch(int me)
        {
            Player p = PlayerAt(me);
            if (!over || room.Actors.Count < 2 || room.Actors.Any(x => !x.Active) || p.Balance < Stake)
            {
                Send(me, RematchAnswer, false);
                return;
            }
            rematch[me] = true;
            Send(me, RematchAnswer, true);
            if (!rematch[1 - me])
            {
                Send(1 - me, RematchInvite, true);
                return;
            }
            SendBoth(PlayersStat, true, Stats());
            SendBoth(OpponentNames, true, string.Join(",", Enumerable.Range(0, 2).Select(s => Clean(PlayerAt(s).Name))),
                string.Join(",", Enumerable.Range(0, 2).Select(s => PlayerAt(s).Avatar ?? "")));
            Start();
        }

        private void Resend(int me, short answer)
        {
            Hashtable m;
            if (last[me].TryGetValue(answer, out m))
            {
                last[me].Remove(answer);
                Deliver(me, m);
            }
        }

        private void SendBoth(short answer, bool ok, params string[] payload)
        {
            for (int seat = 0; seat < 2; seat++)
                Send(seat, answer, ok, payload);
        }

        private void Send(int seat, short answer, bool ok, params string[] payload)
        {
            var data = new Hashtable();
            data[(byte)0] = -1;
            data[(byte)1] = ok;
            for (int i = 0; i < payload.Length; i++)
                data[(byte)(i + 2)] = payload[i];
            var message = new Hashtable();
            message[(byte)0] = answer;
            message[(byte)1] = data;
            last[seat][answer] = message;
            Deliver(seat, message);
        }

        /// <summary>What a dropped seat misses it gets when it comes back.</summary>
        private void Deliver(int seat, Hashtable message)
        {
            Actor a = ActorAt(seat);
            if (a == null)
                return;
            if (a.Active)
                room.SendEvent(a, Data, message);
            else
                missed[seat].Add(message);
        }
    }
}
