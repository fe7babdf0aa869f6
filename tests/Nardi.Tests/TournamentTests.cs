/*
 * Two game processes, held by OnlineGame, register for the server's tournament on the London table
 * and play its one game. Each step waits on screen text as a regular expression, hence the escaped
 * pipes, brackets and backslashes. Balances come from the server.
 */
using StandIn.Server;
using Xunit;

// Tournaments: the stand-in server's tournament of two on the lobby's London table; two players as
// processes of the example, by clicks.
public class TournamentTests
{
    [Fact]
    public void Two_players_register_see_the_bracket_and_play_its_game_whose_winner_is_marked_and_paid_the_prize()
    {
        using (var game = new OnlineGame())
        {
            foreach (var p in new[] { game.A, game.B })
                p.Expect("\"PLAYERS: \\d/" + NardiTournament.Size + "\"");
            game.A.Click("London");
            game.A.Expect("\"WAITING FOR PLAYERS\"");
            game.B.Click("London");
            string bracket = "\"" + game.Name(game.A) + " - " + game.Name(game.B) + "\"";
            foreach (var p in new[] { game.A, game.B })
            {
                p.Expect(bracket + "\\s+\\[Button PlayBtn\\]");
                Assert.Equal(GameServer.StartBalance - NardiTournament.Bet, game.Balance(p));
                p.Click("PlayBtn");
            }
            game.Ready();
            // The side to move when Refuse is called is the one named as winner afterwards.
            GameProcess winner = game.Mover;
            game.Refuse();
            foreach (var p in new[] { game.A, game.B })
            {
                p.Expect("\"MATCH OVER\"");
                p.Click("MainMenu");
                p.Expect(bracket.TrimEnd('"') + " \\| WINNER: " + game.Name(winner) + "\"\\s+\\[Button PlayBtn \\(disabled\\)\\]");
            }
            // For a tournament of two, the winner pays one bet and gets two, ending one bet above
            // StartBalance.
            Assert.Equal(GameServer.StartBalance - NardiTournament.Bet + NardiTournament.Bet * NardiTournament.Size, game.Balance(winner));
        }
    }
}
