using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DiceTests
{
    [Fact]
    public void First_roll_never_gives_equal_dice()
    {
        H.FreshPrefs();
        var seen = new HashSet<int>();
        for (int i = 0; i < 300; i++)
        {
            Dice.FirstRoll();
            Assert.NotEqual(Dice.D1, Dice.D2);
            Assert.InRange(Dice.D1, 1, 6);
            Assert.InRange(Dice.D2, 1, 6);
            seen.Add(System.Math.Sign(Dice.D1 - Dice.D2));
        }
        Assert.Equal(2, seen.Count);
    }

    // A game's 81 rolls per side: every double once, every other pair 5 times; then weighted rolls.
    [Fact]
    public void Roll_gives_two_dice_of_1_to_6_and_records_the_statistics()
    {
        H.FreshPrefs();
        Dice.ResetGameStat();
        var pairs = new List<string>();
        for (int i = 0; i < 81; i++)
        {
            Dice.Roll(true, 1);
            pairs.Add(System.Math.Min(Dice.D1, Dice.D2) + "-" + System.Math.Max(Dice.D1, Dice.D2));
        }
        var counts = pairs.GroupBy(p => p).ToDictionary(x => x.Key, x => x.Count());
        Assert.Equal(21, counts.Count);
        for (int a = 1; a <= 6; a++)
            for (int b = a; b <= 6; b++)
                Assert.Equal(a == b ? 1 : 5, counts[a + "-" + b]);
        Assert.Equal("0", PlayerPrefs.GetString("dispers_ctr_game1", "0"));

        Dice.Roll(false, 1);
        Assert.InRange(Dice.D1, 1, 6);
        Assert.InRange(Dice.D2, 1, 6);
        Assert.Equal("1", PlayerPrefs.GetString("dispers_ctr_game1"));
        Assert.Contains(Dice.D1 + ":" + Dice.D2 + ":1", PlayerPrefs.GetString("dispers_game1"));
    }

    // The throttled roll: a double it redraws does not count as kept, so doubles still come late
    // in a game (about 15 in 200 rolls; none when each redraw cut the weight).
    [Fact]
    public void Throttled_roll_keeps_giving_doubles_after_redrawn_ones()
    {
        H.FreshPrefs();
        Dice.ResetGameStat();
        int doubles = 0;
        for (int i = 0; i < 300; i++)
        {
            Dice._Roll(true, 0);
            if (i >= 100 && Dice.D1 == Dice.D2) doubles++;
        }
        Assert.True(doubles >= 4, doubles + " doubles in rolls 100-299");
    }
}
