using System.Linq;
using StandIn.Server;
using UnityEngine;
using Xunit;

// The lobby's counts, the friends and the mail, against the stand-in server's realtime part.
public class FriendsMailTests
{
    /// <summary>
    /// Regex.Escape makes the name's special characters literal, and the quotes make it match only
    /// a whole printed label.
    /// </summary>
    static string Quoted(string text) { return "\"" + System.Text.RegularExpressions.Regex.Escape(text) + "\""; }

    [Fact]
    public void The_lobby_counts_a_player_at_a_table_until_it_goes_back_and_locks_the_tables_above_the_level()
    {
        using (var game = new OnlineGame())
        {
            game.B.Expect("\"Bet 50\"");
            Assert.Contains("[Button Istanbul (disabled)]", game.B.Screen);
            game.A.Expect("\"Bet 50\"");
            game.A.Click("Moscow");
            // The [^\[]* part keeps the match inside the Moscow entry, stopping before the next
            // button, so another table's PLAYERS count cannot satisfy it.
            game.B.Expect("\\[Button Moscow\\]\\s+\"Bet 50\"[^\\[]*\"PLAYERS: 1\"", 25);
            game.A.Click("MainMenuBtn");
            game.B.Expect("\\[Button Moscow\\]\\s+\"Bet 50\"[^\\[]*\"PLAYERS: 0\"", 25);
            Assert.DoesNotContain("\"BACK\"", game.A.Screen);
        }
    }

    [Fact]
    public void A_friend_request_from_a_game_reaches_the_others_mail_and_confirmed_makes_them_friends()
    {
        using (var game = new OnlineGame())
        {
            game.Start();
            game.A.Click("OppAvaBtn");
            game.A.Click("AddFriendBtn");
            game.A.Click("PositiveBtn");
            game.Refuse();
            foreach (var p in new[] { game.A, game.B })
            {
                p.Click("MainMenu");
                p.Expect("\\[Button Moscow\\]");
            }
            game.B.Click("MessagesBtn");
            // The mail item must show its title and then the sender's name, with only whitespace
            // between them.
            game.B.Expect("\\[Button MailItem\\]\\s+\"FRIEND REQUEST\"\\s+" + Quoted(game.Name(game.A)));
            game.B.Click("MailItem");
            game.B.Click("ConfirmFriendBtn");
            game.B.Click("FriendsBtn");
            game.B.Expect(Quoted(game.Name(game.A)) + "[^#]*\"Online\"");
            game.A.Click("FriendsBtn");
            game.A.Expect(Quoted(game.Name(game.B)) + "[^#]*\"Online\"");
        }
    }

    // The game alone against a new server, with another player known to the server.
    static System.IDisposable StartWithServer(out Player me, out Player other)
    {
        System.IDisposable server = GameRunner.StartServer();
        // The other player is added before the game starts, so the server already knows it when
        // the game lists friends or mail.
        other = GameRunner.Server.GetOrAddPlayer("other");
        GameRunner.Start(GameRunner.NewDataFolder(), true);
        Assert.True(GameRunner.WaitFor("\"Player2\""), GameRunner.Screen());
        // The lookup follows the wait, so the server is indexed by the game's UUID only after the
        // game has come up.
        me = GameRunner.Server.Players[AfApi.UUID];
        return server;
    }

    [Fact]
    public void A_message_shown_is_marked_read()
    {
        Player me, other;
        using (StartWithServer(out me, out other))
        {
            GameRunner.Click("MessagesBtn");
            Assert.True(GameRunner.WaitFor("\"WELCOME\""), GameRunner.Screen());
            Assert.Equal(1, me.NewMail);
            GameRunner.Click("MailItem");
            Assert.True(GameRunner.WaitFor("\"Welcome to long Nardi!"), GameRunner.Screen());
            // The frames give the read mark time to reach the server before NewMail is checked
            // again.
            GameRunner.Run(1f);
            Assert.Equal(0, me.NewMail);
        }
    }

    [Fact]
    public void A_friend_removed_leaves_the_list_and_both_sides()
    {
        Player me, other;
        using (StartWithServer(out me, out other))
        {
            // The friendship is added on both sides so that removing it can be checked on both.
            me.Friends.Add(other.Uid);
            other.Friends.Add(me.Uid);
            GameRunner.Click("FriendsBtn");
            Assert.True(GameRunner.WaitFor("\"Player1\""), GameRunner.Screen());
            GameRunner.Click("remove");
            GameRunner.Run(1f);
            Assert.DoesNotContain("\"Player1\"", GameRunner.Screen());
            Assert.Empty(me.Friends);
            Assert.Empty(other.Friends);
        }
    }

    [Fact]
    public void A_friend_who_comes_online_is_shown_online_when_the_friends_are_listed_again()
    {
        Player me, other;
        using (StartWithServer(out me, out other))
        {
            // A fresh device id gives a uid that no earlier test has used.
            string device = "f" + System.Guid.NewGuid().ToString("N");
            // The server's players are changed while holding Server.Sync, as the other tests do.
            lock (GameRunner.Server.Sync)
            {
                me.Friends.Add(GameRunner.Uid(device));
                GameRunner.Server.GetOrAddPlayer(GameRunner.Uid(device)).Friends.Add(me.Uid);
            }
            GameRunner.Click("FriendsBtn");
            Assert.True(GameRunner.WaitFor("\"Player3\""), GameRunner.Screen());
            // The friend's process has not started yet, so nothing may show as online.
            Assert.DoesNotContain("\"Online\"", GameRunner.Screen());
            using (var friend = new GameProcess(device, GameRunner.Server, MainSettings.HTTP_PORT))
            {
                // The friend's lobby appearing means its process has reached the server.
                friend.Expect("\\[Button FriendGameBtn\\]");
                // The list is left and reopened, since the status shows only when the friends are
                // listed again.
                GameRunner.Click("MainLobbyBtn");
                GameRunner.Click("FriendsBtn");
                Assert.True(GameRunner.WaitFor("\"Online\""), GameRunner.Screen());
                Assert.True(GameObject.Find("item_Player3").GetComponent<FriendViewItem>().StatusImage.enabled);
            }
        }
    }

    [Fact]
    public void A_friend_request_arriving_after_earlier_mail_and_blocked_puts_the_asker_on_the_blacklist()
    {
        Player me, other;
        using (StartWithServer(out me, out other))
        {
            GameRunner.Click("MessagesBtn");
            Assert.True(GameRunner.WaitFor("\"WELCOME\""), GameRunner.Screen());
            // A request that arrives later is listed below the earlier mail.
            GameRunner.Server.AddMail(me, new Mail { MsgId = 1, FromUid = other.Uid, Username = other.Name, Title = "FRIEND REQUEST" });
            GameRunner.Click("RefreshMailBtn");
            Assert.True(GameRunner.WaitFor("\"FRIEND REQUEST\""), GameRunner.Screen());
            // The second MailItem is the request, below the welcome mail.
            GameRunner.Click("MailItem", 2);
            GameRunner.Click("BlockFriendBtn");
            GameRunner.Run(1f);
            Assert.DoesNotContain("\"FRIEND REQUEST\"", GameRunner.Screen());
            GameRunner.Click("FriendsBtn");
            // The blacklist shows the friend list's answer, which comes in real time, as before a user's next click.
            GameRunner.WaitFor("never", 2f);
            GameRunner.Click("SelectBlockedBtn");
            Assert.True(GameRunner.WaitFor("\"Player1\""), GameRunner.Screen());
            // Blocking must put the asker's uid on the ignore list without making them friends.
            Assert.Contains(other.Uid, me.Ignore);
            Assert.Empty(me.Friends);
        }
    }
}
