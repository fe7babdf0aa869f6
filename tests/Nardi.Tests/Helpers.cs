using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class H
{
    static H() { FreshPrefs(); }

    // Points PlayerPrefs at a new empty folder.
    public static void FreshPrefs()
    {
        UnityEngine.Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "nardi-tests-" + Guid.NewGuid().ToString("N"))).FullName;
    }

    // Empties the board and puts the chips on the listed points ("18*3,20" = three on 18, one on 20); chips of a side not listed are borne off (unit 24 + player).
    public static void Place(INardiGame g, string white, string black)
    {
        foreach (Unit u in g.Board.units) u.Clear();
        for (int pl = 0; pl < 2; pl++)
        {
            int[] pts = (pl == 0 ? white : black).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .SelectMany(x => { string[] p = x.Split('*'); return Enumerable.Repeat(int.Parse(p[0]), p.Length > 1 ? int.Parse(p[1]) : 1); }).ToArray();
            for (int i = 0; i < 15; i++)
            {
                ChipModel c = g.Chips[15 * pl + i];
                c.Player = pl;
                c.Pos = i < pts.Length ? pts[i] : 24 + pl;
                g.Board.units[c.Pos].Push(c);
                c.CPos = g.Board.units[c.Pos].Count - 1;
            }
        }
    }

    public static int[] Ints(string s) { return s.Split(',').Select(int.Parse).ToArray(); }

    public static int[] Moves(INardiGame g, int from) { return g.MoveRules.GetPossibleMovesForChip(g.Board.units[from].Peek()); }

    // The dice left to play: `rem`, of the roll d1-d2, as Game keeps them.
    static void Set(INardiGame g, int d1, int d2, List<int> rem, int taken, bool first)
    {
        g.SetDices(d1, d2);
        if (d1 == d2) g.DoubleCntr = rem.Count;
        else { g.Dices.Clear(); g.Dices.AddRange(rem); }
        g.TakenFromHead = taken;
        g.FirstRoll = first;
    }

    static List<int> Roll(int d1, int d2) { return d1 == d2 ? Enumerable.Repeat(d1, 4).ToList() : new List<int> { d1, d2 }; }

    static int Head(INardiGame g) { return g.Player * 12; }

    // The AI's search as Game.DoAI runs it; returns [from,to,...]. The board must be the same afterwards.
    public static int[] RunAI(IAI ai, INardiGame g, int d1, int d2)
    {
        g.SetDices(d1, d2);
        Dice.D1 = d1;
        Dice.D2 = d2;
        string before = g.Board.ToString();
        ai.moves = g.Dices.ToArray();
        var tree = new Dictionary<int, List<MovesTree>>();
        ai.maxChain = 0;
        ai.BoardPrepass();
        ai.GenerateMoves(1, false, 0, tree);
        ai.moves = new int[0];
        ai.BoardPostpass(tree);
        Assert.Equal(before, g.Board.ToString());
        return ai.moves;
    }

    // The die (of those left) with which the rules offer from -> to now, or 0.
    static int Die(INardiGame g, int d1, int d2, List<int> rem, int taken, bool first, int[] s)
    {
        Set(g, d1, d2, rem, taken, first);
        if (!g.MoveRules.GetPlayerChipsPositions(g.Player).Contains(s[0])) return 0;
        ChipModel c = g.Board.units[s[0]].Peek();
        return rem.Distinct().FirstOrDefault(d =>
        {
            Set(g, d1, d2, new List<int> { d }, taken, first);
            return g.MoveRules.GetPossibleMovesForChip(c).Skip(1).Contains(s[1]);
        });
    }

    // Plays a turn of g.Player with d1-d2: `next(dice left, taken from head)` gives each step (null to stop). Each step must be a one-die move the rules offer. Returns the number played.
    public static int Turn(INardiGame g, int d1, int d2, bool first, Func<List<int>, int, int[]> next)
    {
        List<int> rem = Roll(d1, d2);
        int taken = 0, used = 0;
        for (int[] s; rem.Count > 0 && (s = next(rem, taken)) != null; used++)
        {
            int die = Die(g, d1, d2, rem, taken, first, s);
            Assert.True(die > 0, string.Format("player {0}: {1}->{2} is no move of [{3}]", g.Player, s[0], s[1], string.Join(",", rem)));
            Assert.True(g.MoveRules.MoveChipCheck(g.Board.units[s[0]].Peek(), s[1]));
            rem.Remove(die);
            if (s[0] == Head(g)) taken++;
        }
        return used;
    }

    // Plays all the AI's steps through Turn, in its order, or with anyOrder in the first order the rules allow.
    public static int TurnAI(IAI ai, INardiGame g, int d1, int d2, bool first, bool anyOrder = false)
    {
        var m = new List<int[]>();
        int[] a = RunAI(ai, g, d1, d2);
        for (int i = 0; i < a.Length; i += 2) m.Add(new[] { a[i], a[i + 1] });
        int n = m.Count;
        int used = Turn(g, d1, d2, first, (rem, taken) =>
        {
            if (m.Count == 0) return null;
            int[] s = anyOrder ? m.FirstOrDefault(x => Die(g, d1, d2, rem, taken, first, x) > 0) ?? m[0] : m[0];
            m.Remove(s);
            return s;
        });
        Assert.Equal(n, used);
        return used;
    }

    // The most dice g.Player can play from here, by trying every one-die move.
    public static int MaxDice(INardiGame g, int d1, int d2, bool first) { return MaxDice(g, d1, d2, Roll(d1, d2), 0, first); }

    static int MaxDice(INardiGame g, int d1, int d2, List<int> rem, int taken, bool first)
    {
        int best = 0;
        Set(g, d1, d2, rem, taken, first);
        foreach (int p in g.MoveRules.GetPlayerChipsPositions(g.Player))
            foreach (int d in rem.Distinct().ToList())
            {
                ChipModel c = g.Board.units[p].Peek();
                Set(g, d1, d2, new List<int> { d }, taken, first);
                foreach (int t in g.MoveRules.GetPossibleMovesForChip(c).Skip(1))
                {
                    g.MoveRules.MoveChipCheck(c, t);
                    var r = new List<int>(rem);
                    r.Remove(d);
                    best = Math.Max(best, 1 + MaxDice(g, d1, d2, r, p == Head(g) ? taken + 1 : taken, first));
                    g.MoveRules.MoveChipCheck(c, p);
                    if (best == rem.Count) return best;
                }
            }
        return best;
    }

    // Player 0 as a human plays: the first target GetAvailableMoves offers, one die at a time.
    public static int[] FirstLegal(INardiGame g, int d1, int d2, List<int> rem, int taken, bool first)
    {
        Set(g, d1, d2, rem, taken, first);
        List<int> active = g.MoveRules.GenerateAllAvailableMoves(g.MoveRules.GetPlayerChipsPositions(g.Player));
        foreach (int p in active)
        {
            ChipModel c = g.Board.units[p].Peek();
            Set(g, d1, d2, rem, taken, first);
            int[] offered = g.MoveRules.GetAvailableMoves(c, active);
            foreach (int d in rem.Distinct().ToList())
            {
                Set(g, d1, d2, new List<int> { d }, taken, first);
                int t = g.MoveRules.GetPossibleMovesForChip(c).Skip(1).FirstOrDefault(x => offered.Contains(x));
                if (t > 0) return new[] { p, t };
            }
        }
        return null;
    }
}
