using UnityEngine;


/// <summary>
/// Static board setup used in test mode: fills chip positions and per-point occupancy from two
/// lists of target points.
/// </summary>
public static class TESTNardi
{

    public enum FirstPlayer
    {
        White,
        Black
    }
    public static int D1;
    public static int D2;

    public static int FD1;
    public static int FD2;

    /// <summary>
    /// Write-only; White gives first dice 6 and 1, Black gives 1 and 6, so the first-roll pair
    /// decides who starts.
    /// </summary>
    public static FirstPlayer FP
    {
        set
        {
            if (value == FirstPlayer.White)
            {
                FD1 = 6;
                FD2 = 1;
            }
            else
            { 
                FD1 = 1;
                FD2 = 6;
            }
        }
    }

    public static bool IsTEST;
    public static bool IsTESTPhoton;

    public static int[] ChipPos = new int[30];

    public static int[] ChipVertPos = new int[30];

    /// <summary>
    /// Indexes 0 to 25 are board points; the owner is -1 empty, 0 White, 1 Black.
    /// </summary>
    public static int[] UnitPlayer = new int[26];  //-1 - пусто, 0 - W, 1 - B

    public static int[] UnitCount= new int[26];


    private static int wc = 0;
    private static int bc = 15;

    /// <summary>
    /// Chips 0-14 are White and start on point 0; chips 15-29 are Black and start on point 12. Each
    /// entry not at its start point moves one chip there; more than 15 moved entries runs past the
    /// chip arrays.
    /// </summary>
    public static void SetChips(int[] whitePos, int[] blackPos) 
    {
        wc = 0;
        bc = 15;

        //Chip start pos
        for (int i = 0; i < ChipPos.Length; i++)
        {

            if (i < 15) //White
            {
                ChipPos[i] = 0;
                ChipVertPos[i] = i;
            }
            else {
                ChipPos[i] = 12;
                ChipVertPos[i] = (i - 15);
            }
        }

        //Stat start pos
        for (int i = 1; i < UnitPlayer.Length; i++)
        {
            UnitPlayer[i] = -1;
            UnitCount[i] = 0;
        }

        UnitCount[0] = 15;
        UnitPlayer[0] = 0;

        UnitCount[12] = 15;
        UnitPlayer[12] = 1;



        //Chip and Stat pos change - white
        for (int i = 0; i < whitePos.Length; i++)
        { 
            // Entries equal to the start point leave that chip in the starting stack.
            if (whitePos[i] != 0)
            {
                UnitPlayer[whitePos[i]] = 0;
                UnitCount[whitePos[i]]++;
                UnitCount[0]--;
                ChipPos[wc] = whitePos[i];
                ChipVertPos[wc] = 0;
                wc++;
            }
        }
        // The chips left on the start point restack from 0, plus the base lowered below.
        for (int i = wc; i < 15; i++) ChipVertPos[i] += 1 - wc;


        // Stacking pass: a chip one index after another with the same point is raised one above
        // it. For example white {3,3,3,5} gives heights 1,2,3,1, later lowered to 0,1,2,0. It
        // indexes by list position, so it lines up with chips only when every entry is moved.
        int org = -1;
        for (int i = 0; i < whitePos.Length; i++)
        {
            ChipVertPos[i]++;
            if (whitePos[i] == org)
            {
                ChipVertPos[i] = ChipVertPos[i - 1] + 1;
            }
            org = whitePos[i];
        }


        //Chip and Stat pos change - black
        for (int i = 0; i < blackPos.Length; i++)
        {
            if (blackPos[i] != 12)
            {
                UnitPlayer[blackPos[i]] = 1;
                UnitCount[blackPos[i]]++;
                UnitCount[12]--;
                ChipPos[bc] = blackPos[i];
                ChipVertPos[bc] = 0;
                bc++;
            }
        }
        for (int i = bc; i < 30; i++) ChipVertPos[i] += 16 - bc;

        org = -1;
        for (int i = 0; i < blackPos.Length; i++)
        {
            ChipVertPos[i + 15]++;
            if (blackPos[i] == org)
            {
                ChipVertPos[i + 15] = ChipVertPos[i + 14] + 1;
            }
            org = blackPos[i];
        }



        // Undoes the +1 base from the stacking passes so stack heights start at zero.
        for (int i = 0; i < ChipVertPos.Length; i++)
        {
            if (ChipVertPos[i] > 0)
            {
                ChipVertPos[i]--;
            }
        }
       
    }

   
}
