// The stand-in of the game's server (not the real one): the data it keeps in memory. Guard every
// read or change with lock (GameServer.Sync); the HTTP part handles requests on pool threads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIn.Server
{
    public class Player
    {
        public string Uid;
        /// <summary>Order of creation (1, 2, ...); breaks ties on the leaderboards.</summary>
        public int Number;
        public string Name;
        public string Avatar = "";
        public int Balance = GameServer.StartBalance;
        public int Exp;
        /// <summary>The mails not yet read.</summary>
        public int NewMail { get { return Mails.Count(m => !m.Read); } }
        public bool AdEnable = true;

        /// <summary>The bound social account (AuthType as int, 0 = none) and its id; "" = none.</summary>
        public int AccType;
        public string AccId = "";
        public string OneSignal = "";

        /// <summary>The offline statistics from set_statistic; -1 = never set.</summary>
        public int Games = -1, Wins = -1, Mars = -1, LoseMars = -1, WinStreak = -1;

        /// <summary>Uids of friends (kept both ways).</summary>
        public HashSet<string> Friends = new HashSet<string>();
        /// <summary>Uids of the players this one blocked.</summary>
        public HashSet<string> Ignore = new HashSet<string>();
        /// <summary>The mailbox, oldest first.</summary>
        public List<Mail> Mails = new List<Mail>();

        /// <summary>Online games, oldest first (get_history replies newest first).</summary>
        public List<HistoryEntry> History = new List<HistoryEntry>();

        /// <summary>The day (0..6) of the next daily bonus, and when the last one was taken.</summary>
        public int BonusLevel;
        public DateTime? LastBonus;

        /// <summary>The leaderboard score: the wins from set_statistic.</summary>
        public int Score { get { return Math.Max(Wins, 0); } }
    }

    /// <summary>One online game, as HistoryModel: result 0 plain, 1 resign, 2 timeout, 3 gammon,
    /// 4 backgammon, 5 double rejected; Username is the opponent's name.</summary>
    public class HistoryEntry
    {
        public int Result;
        public bool Win;
        public int Bet;
        public int WinAmount;
        /// <summary>Shown as is; null = the server's Now ("dd.MM.yyyy HH:mm") when added.</summary>
        public string Date;
        public string Username = "";
    }

    public class FeedbackEntry
    {
        public string Uid;
        public string Username;
        public string Title;
        public string Text;
        public DateTime Time;
    }

    /// <summary>A mail as MailModel: a message of the game (MsgId 0) or a friend request (MsgId 1) from
    /// the player FromUid.</summary>
    public class Mail
    {
        public int Id;
        public int MsgId;
        public string FromUid = "";
        public string Username = "";
        public string Avatar = "";
        public string Title = "";
        public string Text = "";
        public bool Read;
    }
}
