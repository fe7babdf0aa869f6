/*
 * Each test opens an OnlineGame holding a server (game.Server) and two client processes, A and B,
 * and disposes of it at the end of the using block. The clients are driven by Click and Do. They
 * are checked with Expect, which takes a regular expression over the screen dump, with WaitFor,
 * which returns false when the text does not come, and with Screen. game.Start brings both clients
 * into a game where game.Mover has the turn. Balance gives a player's balance, which is compared
 * with GameServer.StartBalance plus or minus stakes.
 */
using System.Linq;
using StandIn.Server;
using Xunit;

// Online play: the stand-in server in this process, two players as processes of the example, by
// clicks. A game is at the first money table (stake 50); every player starts with 5000.
public class OnlineTests
{
    /// <summary>
    /// Regex.Escape makes a name containing pattern characters match literally, and the quotes
    /// match the way shown texts appear in the dump.
    /// </summary>
    static string Quoted(string text) { return "\"" + System.Text.RegularExpressions.Regex.Escape(text) + "\""; }

    /// <summary>
    /// Keeps only the digits, sorted, so "5 3" gives "35" whatever order the dice were printed in.
    /// </summary>
    static string Sorted(string dice) { return new string(dice.Where(char.IsDigit).OrderBy(c => c).ToArray()); }

    // The winner shows its own amount first, the loser the other's.
    static void Won(GameProcess winner, GameProcess loser, int amount)
    {
        winner.Expect("\"MATCH OVER\"");
        loser.Expect("\"MATCH OVER\"");
        // [^#]* lets the match skip the texts between WINNER and the amount without crossing a #.
        // With a stake of 50 and a start of 5000, the winner must show +50 and then BALANCE 5050,
        // and the loser -50 and 4950.
        winner.Expect("\"WINNER\"[^#]*\"\\+" + amount + "\"\\s+\"BALANCE\"\\s+\"" + (GameServer.StartBalance + amount) + "\"");
        loser.Expect("\"-" + amount + "\"\\s+\"BALANCE\"\\s+\"" + (GameServer.StartBalance - amount) + "\"");
    }

    [Fact]
    public void Two_players_at_a_table_are_matched_see_each_other_and_play_turns_in_order_with_the_same_dice()
    {
        using (var game = new OnlineGame())
        {
            game.Match();
            game.A.Expect(Quoted(game.Name(game.B)));
            game.B.Expect(Quoted(game.Name(game.A)));
            game.Ready();
            // Two turns, so each player moves once; the mover is whichever side shows that it has
            // the turn.
            for (int turn = 0; turn < 2; turn++)
            {
                // The player whose turn it is rolls with RollBtn, or has rolled (a chip to pick).
                GameProcess mover = game.A.HasTurn ? game.A : game.B, other = game.Other(mover);
                Assert.True(mover.HasTurn);
                Assert.False(other.HasTurn);
                if (mover.ToMove)
                    mover.Click("RollBtn");
                string d = Sorted(mover.Dice);
                mover.PlayTurn();
                // The other saw the same dice (unless its screen was printed only after its own next
                // roll).
                Assert.True(other.WaitFor("\"Dice: (" + d[0] + " " + d[1] + "|" + d[1] + " " + d[0] + ")\"") || other.HasTurn, other.Screen);
                // After the mover's turn, the other must be either at its roll button or picking a
                // chip.
                other.Expect("\\[Button RollBtn\\]| pick\"");
                Assert.DoesNotContain("\"12: B15", other.Screen);
                Assert.False(mover.HasTurn);
            }
        }
    }

    // A redouble (DoubleDouble) takes the double as the stand-in server does, and waits for its answer.
    [Theory]
    [InlineData("AcceptDouble")]
    [InlineData("DoubleDouble")]
    public void A_double_offered_and_accepted_doubles_the_stake_on_both_screens(string answer)
    {
        using (var game = new OnlineGame())
        {
            game.Start();
            GameProcess mover = game.Mover, other = game.Other(mover);
            mover.Click("DoubleBet");
            mover.Click("PositiveBtn");
            other.Expect("\"OPPONENT OFFERS TO DOUBLE TO\"[^#]*\"X2\"");
            other.Click(answer);
            foreach (var p in new[] { mover, other })
                p.Expect("\"Bank\"\\s+\"" + 4 * OnlineGame.Stake + "\"");
            // The mover then goes on to pick a chip, while the other has no roll button.
            mover.Expect(" pick\"");
            Assert.DoesNotContain("[Button RollBtn]", other.Screen);
        }
    }

    [Fact]
    public void A_double_refused_loses_the_game_and_both_lobbies_show_the_balances_changed_by_the_stake()
    {
        using (var game = new OnlineGame())
        {
            game.Start();
            GameProcess mover = game.Mover, other = game.Other(mover);
            game.Refuse();
            Won(mover, other, OnlineGame.Stake);
            Assert.Equal(GameServer.StartBalance + OnlineGame.Stake, game.Balance(mover));
            Assert.Equal(GameServer.StartBalance - OnlineGame.Stake, game.Balance(other));
            foreach (var p in new[] { mover, other })
            {
                // Each side leaves through MainMenu; the Moscow button without "(disabled)" marks
                // that the lobby has been reached.
                p.Expect("\\[Button MainMenu\\]");
                p.Click("MainMenu");
                p.Expect("\\[Button Moscow\\]");
            }
            // The lobby shows the name followed by the new balance.
            mover.Expect(Quoted(game.Name(mover)) + "\\s+\"" + (GameServer.StartBalance + OnlineGame.Stake) + "\"");
            other.Expect(Quoted(game.Name(other)) + "\\s+\"" + (GameServer.StartBalance - OnlineGame.Stake) + "\"");
        }
    }

    [Fact]
    public void Chat_in_a_game_reaches_the_other()
    {
        using (var game = new OnlineGame())
        {
            game.Start();
            game.A.Click("ChatBtn");
            game.A.Do("type ChatInput good luck");
            game.A.Click("SendBtn");
            // A chat line is the sender's name in brackets, a colon and the text.
            string line = Quoted("[" + game.Name(game.A) + "]: good luck");
            game.A.Expect(line);
            game.B.Click("ChatBtn");
            // B sees the line only once its chat panel is open, and closing the panel removes the
            // text from the dump.
            game.B.Expect(line);
            game.B.Click("CloseChat");
            Assert.DoesNotContain("good luck", game.B.Screen);
        }
    }

    [Fact]
    public void Resigning_ends_the_game_for_both_and_costs_twice_the_stake()
    {
        using (var game = new OnlineGame())
        {
            game.Start();
            GameProcess resigner = game.Mover, other = game.Other(resigner);
            resigner.Click("MenuOn");
            resigner.Click("MainMenu");
            resigner.Expect("DO YOU REALLY WANT TO RESIGN\\?");
            resigner.Click("PositiveBtn");
            // Resigning costs two stakes. With a stake of 50, that is -100 and a balance of 4900,
            // and the other gains the same amount.
            resigner.Expect("\"RESIGNED\"[^#]*\"-" + 2 * OnlineGame.Stake + "\"\\s+\"BALANCE\"\\s+\"" + (GameServer.StartBalance - 2 * OnlineGame.Stake) + "\"");
            other.Expect("\"WINNER\"[^#]*\"\\+" + 2 * OnlineGame.Stake + "\"\\s+\"BALANCE\"\\s+\"" + (GameServer.StartBalance + 2 * OnlineGame.Stake) + "\"");
            Assert.Equal(GameServer.StartBalance - 2 * OnlineGame.Stake, game.Balance(resigner));
            Assert.Equal(GameServer.StartBalance + 2 * OnlineGame.Stake, game.Balance(other));
            resigner.Expect("\\[Button Moscow\\]");
        }
    }

    [Fact]
    public void A_rematch_asked_by_both_starts_a_new_game()
    {
        using (var game = new OnlineGame())
        {
            game.Start();
            game.Refuse();
            foreach (var p in new[] { game.A, game.B })
                p.Expect("\\[Button Rematch\\]");
            // A's rematch request is shown to B, and B's click accepts it.
            game.A.Click("Rematch");
            game.B.Expect("\"OFFERED REMATCH\"");
            game.B.Click("Rematch");
            foreach (var p in new[] { game.A, game.B })
                p.Expect("\"First roll: \\d - \\d\"");
            // Within 5, one of the two must get the roll button; both screens become the failure
            // message.
            Assert.True(game.A.WaitFor("\\[Button RollBtn\\]", 5) || game.B.WaitFor("\\[Button RollBtn\\]", 5), game.A.Screen + game.B.Screen);
            // The new game puts all 15 white chips back on point 0 on both screens.
            foreach (var p in new[] { game.A, game.B })
                Assert.Contains("\"0: W15", p.Screen);
        }
    }

    [Fact]
    public void When_a_player_quits_the_other_is_told_and_wins()
    {
        using (var game = new OnlineGame())
        {
            // A one-second DropWaitTime lets the server give up on the quitting player quickly.
            game.Server.DropWaitTime = System.TimeSpan.FromSeconds(1);
            game.Start();
            Assert.True(game.B.Quit());
            game.A.Expect("\"MATCH OVER\"");
            game.A.Expect("\"WINNER\"[^#]*\"\\+" + OnlineGame.Stake + "\"");
            // A dropped player loses one stake, not the two stakes that resigning costs.
            Assert.Equal(GameServer.StartBalance + OnlineGame.Stake, game.Balance(game.A));
            Assert.Equal(GameServer.StartBalance - OnlineGame.Stake, game.Balance(game.B));
        }
    }
}
