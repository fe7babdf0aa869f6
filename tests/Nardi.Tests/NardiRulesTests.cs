/*
 * Checks the move rules on the shared Nardi.Instance, which New resets to the opening position
 * with a chosen player and roll, often rearranged with H.Place. Player 0 starts on point 0 and
 * bears off to unit 24; player 1 starts on 12 and bears off to 25. H.Moves returns the chip's own
 * point followed by the targets offered.
 */
using System.Linq;
using Xunit;

public class NardiRulesTests
{
    static INardiGame New(int player, int d1, int d2)
    {
        INardiGame g = Nardi.Instance;
        g.Init();
        g.Player = player;
        g.SetDices(d1, d2);
        return g;
    }

    [Fact]
    public void Opening_roll_moves_one_head_chip_either_way_for_both_sides()
    {
        INardiGame g = New(0, 6, 5);
        Assert.Equal(new[] { 0 }, g.MoveRules.GetPlayerChipsPositions(0));
        // From 0 with 6-5, the targets are 6 and 5 singly and 11 by both dice; black's 12 gives
        // 18, 23 and 17 the same way.
        Assert.Equal(new[] { 0, 6, 11, 5 }, H.Moves(g, 0));
        g.Player = 1;
        Assert.Equal(new[] { 12, 18, 23, 17 }, H.Moves(g, 12));
        // Fifteen chips, each 24 pips from home, give 15 × 24 = 360.
        Assert.Equal(new[] { 360, 360 }, g.MoveRules.GetPipsCount());
    }

    // One chip a turn leaves the head, except two on a first roll of 3-3, 4-4 or 6-6.
    [Theory]
    [InlineData(6, 5, true, 1, false)]
    [InlineData(4, 4, true, 1, true)]
    [InlineData(5, 5, true, 1, false)]
    [InlineData(4, 4, false, 1, false)]
    [InlineData(6, 6, true, 2, false)]
    public void Head_is_offered_again_only_for_first_roll_doubles_3_4_6(int d1, int d2, bool first, int taken, bool offered)
    {
        INardiGame g = New(0, d1, d2);
        g.FirstRoll = first;
        g.TakenFromHead = taken;
        // TakenFromHead counts the chips already moved off the head this turn. With one taken,
        // only the first 4-4 among these rows offers the head again, and a first 6-6 stops after
        // two.
        Assert.Equal(offered, g.MoveRules.GetPlayerChipsPositions(0).Contains(0));
    }

    [Fact]
    public void A_chip_never_lands_on_an_opponent_point()
    {
        INardiGame g = New(0, 6, 5);
        H.Place(g, "0*15", "6,12*14");
        ChipModel c = g.Board.units[0].Peek();
        // Black's chip on 6 shuts that point, but 11 is still offered through 5 and then 6; the
        // refused move leaves the board unchanged.
        Assert.Equal(new[] { 0, 5, 11 }, H.Moves(g, 0));
        Assert.False(g.MoveRules.MoveChipCheck(c, 6));
        Assert.Equal(15, g.Board.units[0].Chips);
        Assert.Equal(1, g.Board.units[6].Player);
    }

    [Fact]
    public void Six_point_block_ahead_of_all_opponent_chips_is_not_offered_but_can_be_passed()
    {
        INardiGame g = New(0, 3, 1);
        H.Place(g, "1,2,3,3,4,5", "12*15");
        // With all black on 12, moving 3 to 6 would close 1 to 6 in a row, so only 7 and 4 are
        // offered. A black chip on 8 is already past that line and lets 6 in.
        Assert.Equal(new[] { 3, 7, 4 }, H.Moves(g, 3));
        H.Place(g, "1,2,3,3,4,5", "8,12*14");
        Assert.Equal(new[] { 3, 6, 7, 4 }, H.Moves(g, 3));
    }

    // Player 1's line, and player 0's line in the other half of the board.
    [Theory]
    [InlineData(1, "0*15", "13,14,15,15,16,17", 15, 18, true)]
    [InlineData(1, "20,0*14", "13,14,15,15,16,17", 15, 18, false)]
    [InlineData(0, "13,14,15,15,16,17", "12*15", 15, 18, true)]
    [InlineData(0, "13,14,15,15,16,17", "20,12*14", 15, 18, false)]
    public void Six_point_block_is_allowed_only_with_an_opponent_chip_past_it(int pl, string white, string black, int from, int to, bool block)
    {
        INardiGame g = New(pl, 2, 1);
        H.Place(g, white, black);
        // True means the line is forbidden. For example, player 1 moving 15 to 18 makes 13 to 18
        // ahead of every white chip on 0, while a white chip on 20 is already past it.
        Assert.Equal(block, g.MoveRules.IsItBlock(from, to, pl));
    }

    [Fact]
    public void Die_order_that_strands_the_other_die_is_disallowed()
    {
        // X on 5 may play 6 (to 11) or 5 (to 10); after 6 no chip can play the 5 (16 and 22 are held).
        INardiGame g = New(0, 6, 5);
        H.Place(g, "5,17", "16,22");
        var active = g.MoveRules.GenerateAllAvailableMoves(g.MoveRules.GetPlayerChipsPositions(0));
        Assert.Equal(new[] { 5, 17 }, active);
        // After 6 to 11 the 5 has nowhere to go, because 16 and 22 are held. After 5 to 10, the 6
        // can still play 17 to 23.
        Assert.Equal(new[] { 5, 10 }, g.MoveRules.GetAvailableMoves(g.Board.units[5].Peek(), active));
        Assert.Equal(new[] { 11 }, g.MoveRules.MaxMoveDisallowed);
    }

    [Fact]
    public void When_only_one_die_can_be_played_it_must_be_the_higher()
    {
        INardiGame g = New(0, 6, 5);
        H.Place(g, "5", "16");
        var active = g.MoveRules.GenerateAllAvailableMoves(g.MoveRules.GetPlayerChipsPositions(0));
        // Both 11 then 16 and 10 then 16 end on the held 16, so only one die is played: the 6 is
        // kept and the 5 refused.
        Assert.Equal(new[] { 5, 11 }, g.MoveRules.GetAvailableMoves(g.Board.units[5].Peek(), active));
        Assert.Equal(new[] { 10 }, g.MoveRules.MaxMoveDisallowed);
    }

    // Exact throws, an overshoot from the rearmost point, an overshoot refused with chips behind.
    [Theory]
    [InlineData(0, "20,23,23", 6, 1, 23, "23,24")]
    [InlineData(0, "20,23,23", 6, 3, 20, "20,24,23")]
    [InlineData(0, "20,23,23", 6, 3, 23, "23")]
    [InlineData(1, "11,6", 2, 1, 11, "11,25")]
    public void Bearing_off_with_exact_and_overshooting_dice(int pl, string pts, int d1, int d2, int from, string expected)
    {
        INardiGame g = New(pl, d1, d2);
        if (pl == 0) H.Place(g, pts, "12*15"); else H.Place(g, "0*15", pts);
        // From 23 the 1 is exact. 20 is the rearmost chip, so its 6 may overshoot. From 23 the 3
        // and the 6 overshoot with a chip behind on 20 and are refused. Black's 11 leaves exactly
        // with the 1, while the 2 would overshoot with 6 behind.
        Assert.Equal(H.Ints(expected), H.Moves(g, from));
        if (expected.Contains(",")) Assert.True(g.MoveRules.MoveChipCheck(g.Board.units[from].Peek(), 24 + pl));
    }

    [Theory]
    [InlineData("6*15", 2)]
    [InlineData("6*14", 1)]
    public void Last_chip_off_ends_the_game_and_mars_scores_two(string black, int score)
    {
        INardiGame g = New(0, 1, 2);
        H.Place(g, "23", black);
        Assert.Equal(new[] { 23, 24 }, H.Moves(g, 23));
        Assert.True(g.MoveRules.MoveChipCheck(g.Board.units[23].Peek(), 24));
        Assert.Equal(15, g.Board.units[24].Chips);
        // With all 15 black chips still on 6, black has none off, so the win scores 2 on both
        // sides; with one off it scores 1.
        Assert.Equal(score, g.MoveRules.GetScoreWin(0));
        Assert.Equal(score, g.MoveRules.GetScoreLose(1));
    }
}
