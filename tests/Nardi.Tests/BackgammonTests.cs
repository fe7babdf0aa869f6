using System.Reflection;
using Xunit;

public class BackgammonTests
{
    const string WStart = "0*2,11*5,16*3,18*5", BStart = "23*2,12*5,7*3,5*5";

    static BGGame New(int player, int d1, int d2, string white, string black)
    {
        var g = new BGGame();
        g.Player = player;
        g.SetDices(d1, d2);
        H.Place(g, white, black);
        return g;
    }

    static AIBackgammon NewAI(BGGame g)
    {
        Nardi.Instance.Init();
        var ai = new AIBackgammon();
        ai.Init();
        ai.ba = (BGBoard)g.Board;
        typeof(AIBackgammon).GetField("game", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ai, g);
        ai.weights.Rand = 0;
        return ai;
    }

    // Only the bar is offered; player 0 enters at die-1, player 1 at 24-die; with two on the bar a chip takes one step.
    [Theory]
    [InlineData(0, "26*2,18*13", "4*2,12*13", "26,2")]
    [InlineData(1, "19*2,0*13", "27,5*14", "27,21,16")]
    public void Bar_chips_enter_first(int pl, string white, string black, string expected)
    {
        BGGame g = New(pl, 5, 3, white, black);
        Assert.Equal(new[] { 26 + pl }, g.MoveRules.GetPlayerChipsPositions(pl));
        Assert.Equal(H.Ints(expected), H.Moves(g, 26 + pl));
    }

    [Fact]
    public void A_blot_is_hit_to_the_bar_and_undo_restores_it_but_a_made_point_blocks()
    {
        BGGame g = New(0, 6, 5, "0*2,18*13", "6,11*2,12*12");
        ChipModel c = g.Board.units[0].Peek(), blot = g.Board.units[6].Peek();
        Assert.Equal(new[] { 0, 6, 5 }, H.Moves(g, 0));
        Assert.True(g.MoveRules.MoveChipCheck(c, 6));
        Assert.Equal(new[] { 0, 1, 27 }, new[] { g.Board.units[6].Player, g.Board.units[27].Chips, blot.Pos });
        g.MoveRules.UndoMoveCheck();
        Assert.Equal(new[] { 1, 0, 6, 2 }, new[] { g.Board.units[6].Player, g.Board.units[27].Chips, blot.Pos, g.Board.units[0].Chips });
    }

    // Player 0 bears off to 24, player 1 (23 -> 0) to 25; overshoot only from the rearmost point.
    [Theory]
    [InlineData(0, "23,20", "5*15", 23, "23,24")]
    [InlineData(1, "18*15", "0,3", 0, "0,25")]
    [InlineData(1, "18*15", "0,3", 3, "3,25,2")]
    public void Both_players_bear_off(int pl, string white, string black, int from, string expected)
    {
        BGGame g = New(pl, 6, 1, white, black);
        Assert.Equal(H.Ints(expected), H.Moves(g, from));
        Assert.True(g.MoveRules.MoveChipCheck(g.Board.units[from].Peek(), 24 + pl));
        Assert.Equal(14, g.Board.units[24 + pl].Chips);
    }

    // 3 (backgammon): loser on the bar or in the winner's home; 2 (gammon): none off; else 1.
    [Theory]
    [InlineData(0, "", "27,5*14", 3)]
    [InlineData(0, "", "20,5*14", 3)]
    [InlineData(0, "", "10*15", 2)]
    [InlineData(0, "", "5*14", 1)]
    [InlineData(1, "3,20*14", "", 3)]
    public void Game_scores_single_gammon_backgammon(int winner, string white, string black, int score)
    {
        BGGame g = New(winner, 1, 2, white, black);
        Assert.Equal(15, g.Board.units[24 + winner].Chips);
        Assert.Equal(score, g.MoveRules.GetScoreWin(winner));
        Assert.Equal(score, g.MoveRules.GetScoreLose(1 - winner));
    }

    // The computer's move: from the start, entering from the bar, bearing off; legal and all dice it can.
    [Theory]
    [InlineData(WStart, BStart, 6, 5)]
    [InlineData(WStart, "27,23,12*5,7*3,5*5", 3, 1)]
    [InlineData("18*15", "0*3,1*3,2*3,3*2,4*2,5*2", 6, 5)]
    [InlineData("18*15", "0*3,1*3,2*3,3*2,4*2,5*2", 2, 2)]
    public void AI_move_is_legal_and_uses_all_dice_it_can(string white, string black, int d1, int d2)
    {
        BGGame g = New(1, d1, d2, white, black);
        AIBackgammon ai = NewAI(g);
        int max = H.MaxDice(g, d1, d2, false);
        Assert.Equal(max, H.TurnAI(ai, g, d1, d2, false));
    }

    // wEval = pips(0) - pips(1) + closed points; beaver above the next cube value, take from -60 (contact) or -40 (race).
    [Theory]
    [InlineData(WStart, BStart, false, 1)]
    [InlineData("0*15", "5*15", false, 2)]
    [InlineData("0*15", "5*15", true, 1)]
    [InlineData("0,23*14", "22*15", false, 0)]
    [InlineData("18*15", "8*15", false, 0)]
    public void AI_answers_a_double_by_its_evaluation(string white, string black, bool beaver, int answer)
    {
        BGGame g = New(0, 1, 2, white, black);
        Assert.Equal(answer, NewAI(g).ResponseToDouble(2, beaver));
    }

    [Theory]
    [InlineData("0*15", "5*15", 1, true)]
    [InlineData(WStart, BStart, 1, false)]
    [InlineData("0*15", "5*15", 2, false)]
    [InlineData("16*15", "0*15", 1, false)]
    public void AI_offers_a_double_when_ahead_in_contact_with_the_cube_free(string white, string black, int multi, bool offer)
    {
        BGGame g = New(1, 1, 2, white, black);
        g.DoubleMulti = multi;
        Assert.Equal(offer, NewAI(g).OfferDouble(multi * 2));
    }
}
