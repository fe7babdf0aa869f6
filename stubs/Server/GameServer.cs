// The stand-in of the game's server (not the real one). One instance holds the data; Start runs the
// HTTP API on 127.0.0.1; StartRealtime (RealtimeServer.cs) the realtime part beside it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIn.Server
{
    public partial class GameServer
    {
        public const int StartBalance = 5000;
        public static readonly int[] BonusRewards = { 25, 50, 75, 100, 150, 200, 250 };

        /// <summary>Lock this around any use of the data below.</summary>
        public readonly object Sync = new object();
        /// <summary>Players by uid.</summary>
        public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
        public readonly List<FeedbackEntry> Feedback = new List<FeedbackEntry>();
        /// <summary>Transaction ids of the store receipts already credited.</summary>
        public readonly HashSet<string> UsedReceipts = new HashSet<string>();

        /// <summary>The clock (UTC); tests may replace it to move time.</summary>
        public Func<DateTime> Now = () => DateTime.UtcNow;
        /// <summary>Where the one line per request goes.</summary>
        public Action<string> Log = Console.WriteLine;

        private int lastNumber, lastMail;

        /// <summary>Serves the HTTP API on http://127.0.0.1:httpPort/lb/nardi/ until disposed.</summary>
        public IDisposable Start(int httpPort)
        {
            return new HttpApi(this, httpPort);
        }

        /// <summary>The player of uid; a new uid gets "Player&lt;n&gt;" and the starting balance.</summary>
        public Player GetOrAddPlayer(string uid)
        {
            lock (Sync)
            {
                Player p;
                if (!Players.TryGetValue(uid, out p))
                {
                    lastNumber++;
                    p = new Player { Uid = uid, Number = lastNumber, Name = "Player" + lastNumber };
                    Players.Add(uid, p);
                    AddMail(p, new Mail { Username = "Nardi", Title = "WELCOME", Text = "Welcome to long Nardi! Good luck at the tables." });
                }
                return p;
            }
        }

        /// <summary>Puts a new mail into the player's mailbox.</summary>
        public void AddMail(Player to, Mail mail)
        {
            lock (Sync)
            {
                mail.Id = ++lastMail;
                to.Mails.Add(mail);
            }
        }

        /// <summary>The player of this number (FriendModel.id), or null.</summary>
        public Player FindPlayer(int number)
        {
            lock (Sync) return Players.Values.FirstOrDefault(p => p.Number == number);
        }

        /// <summary>Adds an online game to uid's history (creating the player if needed).</summary>
        public void AddHistory(string uid, HistoryEntry entry)
        {
            lock (Sync)
            {
                if (entry.Date == null) entry.Date = Now().ToString("dd.MM.yyyy HH:mm");
                GetOrAddPlayer(uid).History.Add(entry);
            }
        }
    }
}
