/*
 * Maps a total experience value to a level and to the progress inside that level, using a fixed
 * table of GameLevel entries whose xpLvlUp amounts are added up in list order. A level L is
 * reached once the sum of xpLvlUp over the first L entries is at most the experience. CurXpByLvl
 * subtracts that same sum to get the progress, and GetNeedXp returns entry L's xpLvlUp as the size
 * of the next step. The three methods agree only because entry i holds level i + 1.
 */
using System.Collections.Generic;
using System.Linq;

public class MyXpController
{
    List<GameLevel> levels;
    int maxLvl;
    public MyXpController()
    {
        levels = new List<GameLevel>();
        levels.Add(new GameLevel(1, 0, 0));
        levels.Add(new GameLevel(2, 50, 100));
        levels.Add(new GameLevel(3, 100, 200));
        levels.Add(new GameLevel(4, 500, 300));
        levels.Add(new GameLevel(5, 750, 500));
        levels.Add(new GameLevel(6, 1000, 750));
        levels.Add(new GameLevel(7, 1500, 1000));
        levels.Add(new GameLevel(8, 2500, 1250));
        levels.Add(new GameLevel(9, 3750, 1500));
        levels.Add(new GameLevel(10, 5000, 2000));
        levels.Add(new GameLevel(11, 6500, 2500));
        levels.Add(new GameLevel(12, 8500, 3000));
        levels.Add(new GameLevel(13, 11000, 3750));
        levels.Add(new GameLevel(14, 15000, 4500));
        levels.Add(new GameLevel(15, 25000, 5250));
        levels.Add(new GameLevel(16, 40000, 6000));
        levels.Add(new GameLevel(17, 50000, 7000));
        levels.Add(new GameLevel(18, 75000, 8000));
        levels.Add(new GameLevel(19, 100000, 9000));
        maxLvl = levels.Max(l => l.level);
    }
    public int XpToLvl(int xp)
    {
        int summ = 0;
        int i = 0;
        for (i = 0; i < levels.Count; i++)
        {
            summ += levels[i].xpLvlUp;
            if (summ > xp) break;
        }
        // The loop breaks at the first index whose running sum exceeds xp, and the level before it
        // is returned. If no sum exceeds xp, i ends equal to Count, so the last level is returned.
        return levels[--i].level;
    }
    public int CurXpByLvl(int lvl, int myxp)
    {
        // Both -1 results mark the top level, where there is no next step.
        if (lvl == maxLvl) return -1;
        int summ = 0;
        for (int i = 0; i < lvl; i++)
        {
            summ += levels[i].xpLvlUp;
        }
        return myxp - summ;
    }
    public int GetNeedXp(int lvl)
    {
        if (lvl == maxLvl) return -1;
        return levels[lvl].xpLvlUp;
    }
}
