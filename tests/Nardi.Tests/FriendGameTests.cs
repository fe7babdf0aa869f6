using StandIn.Server;
using Xunit;

// A game with a friend by invitation: A makes a private room (PLAY VS FRIEND) and invites B from its
// friends; the push reaches B's device, and B answers on the popup.
public class FriendGameTests
{
    static string Quoted(string text) { return "\"" + System.Text.RegularExpressions.Regex.Escape(text) + "\""; }

    // A and B are friends on the server.
    static void Befriend(OnlineGame game)
    {
        GameServer server = game.Server;
        lock (server.Sync)
        {
            server.GetOrAddPlayer(GameRunner.Uid(game.A.Device)).Friends.Add(GameRunner.Uid(game.B.Device));
            server.GetOrAddPlayer(GameRunner.Uid(game.B.Device)).Friends.Add(GameRunner.Uid(game.A.Device));
        }
        foreach (var p in new[] { game.A, game.B })
            p.Expect("\\[Button FriendGameBtn\\]");
        game.A.Click("FriendsBtn");
        game.A.Expect(Quoted(game.Name(game.B)));
        game.A.Click("MainLobbyBtn");
    }

    // A invites B from its private room; B sees the popup.
    static void Invite(OnlineGame game)
    {
        Befriend(game);
        game.A.Click("FriendGameBtn");
        game.A.Click("InviteFriendBtn");
        game.A.Click("invite");
        game.A.Expect(Quoted(game.Name(game.B)));
        game.B.Expect(Quoted(game.Name(game.A) + " challenged you to play Narde! Are you ready?"));
    }

    [Fact]
    public void A_friend_invited_to_a_private_room_accepts_the_push_and_plays_at_the_inviters_stake()
    {
        using (var game = new OnlineGame())
        {
            Invite(game);
            game.B.Click("accept");
            game.A.Expect("\\[Button Rdy\\]");
            game.B.Expect("\\[Button Rdy\\]");
            game.Ready();
            // The invitee plays at the inviter's stake (the friend game's table, 100).
            game.B.Expect("\"Bank\"\\s+\"200\"");
        }
    }

    [Fact]
    public void After_an_online_game_a_friend_who_cancels_the_invitation_has_the_popup_closed_and_stays_in_the_lobby()
    {
        using (var game = new OnlineGame())
        {
            game.Start();
            game.Refuse();
            foreach (var p in new[] { game.A, game.B })
                p.Click("MainMenu");
            Invite(game);
            game.B.Click("cancel");
            Assert.DoesNotContain("challenged you", game.B.Screen);
            Assert.DoesNotContain("[Button accept]", game.B.Screen);
            Assert.Contains("[Button FriendGameBtn]", game.B.Screen);
        }
    }
}
