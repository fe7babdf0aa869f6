/*
 * Runs the AI on the shared Nardi.Instance, which NewAI resets with Init, and checks the AI's
 * moves through the H helpers. RunAI returns the steps as from,to pairs, TurnAI replays them
 * through the move rules, and MaxDice tries every move to find how many dice the turn can use, a
 * count the AI must match.
 */
using System;
using System.Linq;
using Xunit;

public class NardiAITests
{
    static AI NewAI()
    {
        Nardi.Instance.Init();
        var ai = new AI();
        ai.Init();
        ai.weights.Rand = 0;
        return ai;
    }

    // 6-5 plays both dice with one head chip; a first 6-6 takes two chips off the head.
    [Theory]
    [InlineData(6, 5, 1)]
    [InlineData(6, 6, 2)]
    public void AI_opening_move_is_legal_and_uses_all_dice_it_can(int d1, int d2, int fromHead)
    {
        AI ai = NewAI();
        INardiGame g = Nardi.Instance;
        g.Player = 1;
        int max = H.MaxDice(g, d1, d2, true);
        int[] m = H.RunAI(ai, g, d1, d2);
        // Steps from point 12, player 1's head, are counted.
        Assert.Equal(fromHead, Enumerable.Range(0, m.Length / 2).Count(i => m[2 * i] == 12));
        Assert.Equal(max, H.TurnAI(ai, g, d1, d2, true));
    }

    [Fact]
    public void AI_bears_off_to_25_with_exact_and_overshooting_dice()
    {
        AI ai = NewAI();
        INardiGame g = Nardi.Instance;
        g.Player = 1;
        // Black holds 9 and 11 with the rest off. The 1 takes 11 off exactly and the 6 takes 9 off
        // by overshooting, leaving all 15 on unit 25.
        H.Place(g, "18*15", "9,11");
        Assert.Equal(2, H.TurnAI(ai, g, 6, 1, false));
        Assert.Equal(15, g.Board.units[25].Chips);
    }

    // The race decides: White (the human) 30 pips against Black's 31, 4 or 30 against 4.
    [Fact]
    public void AI_takes_a_close_double_drops_a_lost_race_and_doubles_a_won_one()
    {
        AI ai = NewAI();
        INardiGame g = Nardi.Instance;
        // Five white chips on 18 are 6 pips each from 24, making 30; black's four chips on 6 and
        // one on 5 count 24 + 7 = 31.
        H.Place(g, "18*5", "6*4,5");
        Assert.Equal(1, ai.ResponseToDouble(2));
        Assert.False(ai.OfferDouble(2));
        H.Place(g, "22*2", "6*4,5");
        Assert.Equal(0, ai.ResponseToDouble(2));
        H.Place(g, "18*5", "10*2");
        Assert.True(ai.OfferDouble(2));
        Assert.Equal(2, ai.ResponseToDouble(2));
    }

    [Fact]
    public void AI_against_AI_game_reaches_its_end()
    {
        AI ai = NewAI();
        INardiGame g = Nardi.Instance;
        // The fixed seed makes the dice, and so the game, the same on every run. The AI plays
        // black with anyOrder, and white plays the first legal step each time.
        var rnd = new Random(12345);
        int winner = -1;
        for (int turn = 0; turn < 400 && winner < 0; turn++)
        {
            g.Player = turn % 2;
            int d1 = rnd.Next(1, 7), d2 = rnd.Next(1, 7);
            bool first = turn < 2;
            int max = H.MaxDice(g, d1, d2, first);
            int used = g.Player == 1
                ? H.TurnAI(ai, g, d1, d2, first, true)
                : H.Turn(g, d1, d2, first, (rem, taken) => H.FirstLegal(g, d1, d2, rem, taken, first));
            Assert.True(used == max, string.Format("turn {0}: player {1} played {2} of {3} dice ({4}-{5})", turn, g.Player, used, max, d1, d2));
            Assert.Equal(30, g.Board.units.Sum(u => u.Chips));
            if (g.Board.units[24 + g.Player].Chips == 15) winner = g.Player;
        }
        Assert.NotEqual(-1, winner);
        // A mars scores 2 when the loser has no chip borne off; otherwise the win scores 1.
        Assert.Equal(g.Board.units[25 - winner].Chips == 0 ? 2 : 1, g.MoveRules.GetScoreWin(winner));
    }
}
