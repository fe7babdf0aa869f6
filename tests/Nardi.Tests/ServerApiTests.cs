/*
 * Each test but the last starts a server with GameRunner.StartServer and the game connected to it.
 * It then changes the server's records directly through GameRunner.Server and checks what the
 * screens show after clicks. Me is the client's UUID, the key of its Player record. WaitFor gives
 * the dump time to catch up and returns false if the text never appears, and the dump then serves
 * as the failure message.
 */
using System.Linq;
using StandIn.Server;
using UnityEngine;
using Xunit;

// The game against the stand-in server's HTTP API, from the lobby by clicks.
public class ServerApiTests
{
    static string Me { get { return AfApi.UUID; } }

    // The game started against a new server; the lobby has the player's name from init.
    static System.IDisposable StartWithServer()
    {
        // The server is returned so that the caller's using block disposes of it after the test.
        System.IDisposable server = GameRunner.StartServer();
        GameRunner.Start(GameRunner.NewDataFolder(), true);
        // Waiting for the init name means that the lobby holds the server's data before any test
        // clicks.
        Assert.True(GameRunner.WaitFor("\"Player1\""), GameRunner.Screen());
        return server;
    }

    [Fact]
    public void The_lobby_shows_the_name_and_balance_from_init()
    {
        using (StartWithServer())
        {
            Player me = GameRunner.Server.Players[Me];
            Assert.Contains("\"" + me.Name + "\"", GameRunner.Screen());
            Assert.True(GameRunner.WaitFor("\"" + GameServer.StartBalance + "\""), GameRunner.Screen());
        }
    }

    [Fact]
    public void Each_leaderboard_tab_shows_its_rows_with_the_player_lit()
    {
        using (StartWithServer())
        {
            // The records are changed while holding Server.Sync. The wins put the player at 5
            // against rivals with 3, 6 and 9, and other3 becomes a friend in both directions.
            lock (GameRunner.Server.Sync)
            {
                GameRunner.Server.Players[Me].Wins = 5;
                for (int i = 1; i <= 3; i++)
                {
                    Player p = GameRunner.Server.GetOrAddPlayer("other" + i);
                    p.Name = "Rival" + i;
                    p.Wins = 3 * i;
                }
                GameRunner.Server.Players[Me].Friends.Add("other3");
                GameRunner.Server.Players["other3"].Friends.Add(Me);
            }
            string name = GameRunner.Server.Players[Me].Name;
            GameRunner.Click("LeaderboardBtn");
            Assert.True(GameRunner.WaitFor("\"Rival1\""), GameRunner.Screen());
            // The player's own row carries #c8ffff and a friend's row #b7b0f5.
            Assert.Contains("\"" + name + "\" #c8ffff", GameRunner.Screen());
            Assert.Contains("\"Rival3\" #b7b0f5", GameRunner.Screen());
            foreach (string tab in new[] { "WeekBtn", "MonthBtn" })
            {
                GameRunner.Click(tab);
                Assert.True(GameRunner.WaitFor("\"Rival2\""), tab + "\n" + GameRunner.Screen());
                Assert.Contains("\"" + name + "\" #c8ffff", GameRunner.Screen());
            }
            // The friends tab lists other3 but not the non-friend Rival1; the tournament tab shows
            // the player's own lit row without Rival3.
            GameRunner.Click("FriendsBtn");
            Assert.True(GameRunner.WaitFor("\"Rival3\""), GameRunner.Screen());
            Assert.DoesNotContain("\"Rival1\"", GameRunner.Screen());
            GameRunner.Click("TournamentBtn");
            Assert.True(GameRunner.WaitFor("\"" + name + "\" #c8ffff"), GameRunner.Screen());
            Assert.DoesNotContain("\"Rival3\"", GameRunner.Screen());
        }
    }

    [Fact]
    public void The_profile_shows_the_history()
    {
        using (StartWithServer())
        {
            // A won entry of 190 on a bet of 100 against Rival1 is added on the server before the
            // profile opens.
            GameRunner.Server.AddHistory(Me, new HistoryEntry { Result = 0, Win = true, Bet = 100, WinAmount = 190, Username = "Rival1" });
            GameRunner.Click("ProfileBtn");
            GameRunner.Click("HistoryBtn");
            Assert.True(GameRunner.WaitFor("Rival1"), GameRunner.Screen());
            Assert.Contains("190", GameRunner.Screen());
        }
    }

    [Fact]
    public void Feedback_reaches_the_server()
    {
        using (StartWithServer())
        {
            GameRunner.Click("MessagesBtn");
            GameRunner.Click("FeedbackBtn");
            Assert.True(Engine.Type("InputFieldText", "The dice hate me"));
            GameRunner.Click("SendFeedbackBtn");
            // Until waits up to 5 for the feedback to arrive; Single then also checks that exactly
            // one entry was stored.
            GameRunner.Until(() => GameRunner.Server.Feedback.Count > 0, 5f);
            Assert.Equal("The dice hate me", GameRunner.Server.Feedback.Single().Text);
            Assert.Equal(Me, GameRunner.Server.Feedback.Single().Uid);
        }
    }

    [Fact]
    public void The_daily_bonus_is_claimed_once_a_day()
    {
        using (StartWithServer())
        {
            GameRunner.Click("GiftsBtn");
            Assert.True(GameRunner.WaitFor("\"Day 7\""), GameRunner.Screen());
            GameRunner.Click("collectBtn");
            // The first claim pays BonusRewards[0] on top of the starting balance, and the new
            // total is shown both in the dialog and in the lobby.
            int balance = GameServer.StartBalance + GameServer.BonusRewards[0];
            Assert.True(GameRunner.WaitFor("\"Your balance: " + balance + "\""), GameRunner.Screen());
            Assert.Contains("\"" + balance + "\"", GameRunner.Screen());
            GameRunner.Click("OkBtn");
            Assert.True(GameRunner.WaitFor("[Button SingleGameBtn]"));

            GameRunner.Click("GiftsBtn");
            Assert.True(GameRunner.WaitFor("\"Day 7\""), GameRunner.Screen());
            GameRunner.Click("collectBtn");
            // A second claim the same day shows Come back tomorrow, and the server balance stays
            // at one bonus.
            Assert.True(GameRunner.WaitFor("Come back tomorrow"), GameRunner.Screen());
            Assert.Equal(balance, GameRunner.Server.Players[Me].Balance);
        }
    }

    [Fact]
    public void With_the_server_down_the_lobby_still_opens()
    {
        // No server is started and no connect flag is passed here; after running for 20, the lobby
        // and the rules still open.
        GameRunner.Start(GameRunner.NewDataFolder());
        GameRunner.Run(20f);
        Assert.Contains("[Button SingleGameBtn]", GameRunner.Screen());
        GameRunner.Click("RulesBtn");
        Assert.Contains("\"1. Setup\"", GameRunner.Screen());
    }
}
