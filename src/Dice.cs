/*
 * Produces two-dice rolls for a two-player board game and keeps per-player roll statistics. Rolls
 * come either from per-player queues or from a weighted draw. The queues are built from a fixed
 * 81-pair table: its doubles are removed, the rest are reordered so no face crowds a five-pair
 * window, and one of each double is reinserted at spread positions. The weighted draw lowers a
 * face's weight each time it comes up and raises the others. Faces are 0-based inside and exposed
 * 1-based through D1 and D2, and the public roll methods flip the player index (1 - player) for
 * queues, weights and counters, then flip it back for statistics stored in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using ru.galnenex.utils;
using System.Text;

public static class Dice {

    public static bool IsLocal = false;
    public static bool Rolling = false;
    public static bool IsPercent = false;

    /// <summary>
    /// Current faces, 1-based (1..6) after any roll; D1 and D2 read and write them directly.
    /// </summary>
    private static int d1;
    private static int d2;

    private static readonly int numOfPair = 75;
    private static readonly int initPoolAmount = 40;
    private static readonly int miniPoolAmount = 5;

    /// <summary>
    /// Bounds on how many doubles the initial pool of PregenerateDices may hold; EqualPoolOfDices
    /// sizes its block array by maxInitDoubles and picks its layout by minInitDoubles.
    /// </summary>
    private static readonly int maxInitDoubles = 8;
    private static readonly int minInitDoubles = 4;

    /// <summary>
    /// The fixed 81-pair table from DumbGenerate, built once in the static constructor and copied
    /// by _PregenerateDices2 each time the queues are regenerated.
    /// </summary>
    private static readonly byte[][] dumbDices;

    /// <summary>
    /// Seeded from the current time, so sequences differ between runs; shared by both players and
    /// by every generator in this class.
    /// </summary>
    private static PseudoRandom.MersenneTwister mt = new PseudoRandom.MersenneTwister((ulong)DateTime.Now.ToFileTimeUtc());

    /// <summary>
    /// Each matrix is 6x6 and indexed [first die - 1][second die - 1], so 3-5 and 5-3 land in
    /// different cells. Disp and DispAI hold all-time counts for player 1 and player 0, the Game
    /// pair the current set, and the MP pair online counts kept only in memory.
    /// </summary>
    public static int[][] Disp = new int[6][];
    public static int[][] DispAI = new int[6][];

    public static int[][] DispGame = new int[6][];
    public static int[][] DispAIGame = new int[6][];

    public static int[][] DispMPU = new int[6][];
    public static int[][] DispMPOpp = new int[6][];

    /// <summary>
    /// Per-player face weights for the roulette draw in GetNum; ManWeights moves weight off a face
    /// each time it is drawn.
    /// </summary>
    static float[][] weights = new float[2][];
    /// <summary>
    /// Separate per-player weights used only by GetNumDouble to choose which double to give.
    /// </summary>
    static float[][] weightsDouble = new float[2][];
    /// <summary>
    /// Snapshot of weights taken by the latest ManWeights call, put back by UndoWeights.
    /// </summary>
    static float[][] weights_old = new float[2][];

    /// <summary>
    /// Amount taken from a face's weight on its next draw; it doubles on each repeat and halves
    /// back toward 5 when other faces come up, so it stays 5 times a power of two.
    /// </summary>
    static int[][] decrs = new int[6][];
    static int[][] decrsDouble = new int[6][];

    /// <summary>
    /// Per-player chance, out of 10, that a drawn double is kept in _Roll and, for slot 0, in
    /// PregenerateDices; ResetDices sets it to 10.
    /// </summary>
    static int[] doubleWeight = new int[2];

    /// <summary>
    /// Rolls per flipped player since the last ResetDices; past 40, a kept double costs more
    /// doubleWeight.
    /// </summary>
    static int[] rollCounter = new int[2];

    static bool isAfterFirst = false;



    public static int[] NumOfRollsGame { get; private set; }
    public static int[] NumOfRolls { get; private set; }

    public static int[] NumOfRollsMP { get; private set; }

    /// <summary>
    /// Per-player queues of 0-based pairs consumed by Roll(bool, int).
    /// </summary>
    static Queue<byte[]>[] dices = new Queue<byte[]>[2];

    public static Queue<byte[]>[] Dices {
        get {
            return dices;
        }

        set {
            dices = value;
        }
    }

    /// <summary>
    /// Sliding window of the last five pairs chosen, shared by GetNums and GetNumsFromPool;
    /// SmartShuffle2 clears it before each shuffle.
    /// </summary>
    static Queue<byte[]> prevFiveDices = new Queue<byte[]>();

    /// <summary>
    /// Per-player shuffled batches of 0-based int pairs filled by GenerateDicesPlayer; separate
    /// from the Dices queues.
    /// </summary>
    static Queue<int[]>[] pregeneratedDices = new Queue<int[]>[2];

    /// <summary>
    /// Order matters here: the matrices and counters must exist before GetStat writes into them,
    /// and dumbDices must be built before ResetDices copies it into the queues.
    /// </summary>
    static Dice() {

        for (int i = 0; i < Disp.Length; i++) {
            Disp[i] = new int[6];
            DispAI[i] = new int[6];
            DispGame[i] = new int[6];
            DispAIGame[i] = new int[6];
            DispMPU[i] = new int[6];
            DispMPOpp[i] = new int[6];
            NumOfRolls = new int[2];
            NumOfRollsGame = new int[2];
            NumOfRollsMP = new int[2];
        }

        dumbDices = DumbGenerate();

        ResetDices();

        // GetStat runs after ResetDices because ResetDices replaces NumOfRollsGame with a zeroed
        // array, which would wipe the loaded game counters.
        GetStat(0);
        GetStat(1);
        GetStat("all",0);
        GetStat("all",1);

    }

    public static int D1 {
        get { return d1; }
        set { d1 = value; }
    }

    public static int D2 {
        get { return d2; }
        set { d2 = value; }
    }

    /// <summary>
    /// Clears only the online counts; the game and all-time matrices and PlayerPrefs stay as they
    /// are.
    /// </summary>
    public static void ResetMPDicesStat() {
        NumOfRollsMP = new int[2];
        for (int i = 0; i < DispMPU.Length; i++) {
            DispMPU[i] = new int[6];
            DispMPOpp[i] = new int[6];
        }
    } 

    /// <summary>
    /// Draws two distinct faces for the opening roll by redrawing the second until it differs, then
    /// resets weights and the game and online counters; the queues and doubleWeight keep their
    /// state.
    /// </summary>
    public static void FirstRoll() {

        D1 = mt.genrand_N(6) + 1;
        D2 = mt.genrand_N(6) + 1;
        while (D1 == D2) {

            D2 = mt.genrand_N(6) + 1;
        }

        ResetWeights();
        NumOfRollsGame = new int[2];
        NumOfRollsMP = new int[2];

        if (TESTNardi.IsTEST) {
            D1 = TESTNardi.FD1;
            D2 = TESTNardi.FD2;
        }
    }

    /// <summary>
    /// Draws from player slot 0's weights and updates them, but records no statistics and ignores
    /// the queues.
    /// </summary>
    public static void Roll() {

        int[] num = GetNum(0).Select<byte, int>(b => b).ToArray();

        D1 = num[0] + 1;
        D2 = num[1] + 1;
    }

    /// <summary>
    /// Weighted roll with double damping. Example with doubleWeight 10, its reset value: rnd is
    /// 1..10 and never above 10, so the first double is kept, though replaced by a GetNumDouble
    /// pick. doubleWeight then drops to 4, so the next double is kept only when rnd is 1..4, and
    /// each non-double raises it by one, back up to 10.
    /// </summary>
    public static void _Roll(bool isHotseat, int player) {

        // Queues, weights, doubleWeight and rollCounter use the flipped index; the stats calls
        // below flip it back.
        player = 1 - player;

        byte[] num = GetNum(player);
        bool isDouble = (num[0] == num[1]);

        if (isDouble) {
            int rnd = UnityEngine.Random.Range(0, 10) + 1;

            if (rnd > doubleWeight[player]) {
                // Rerolls until the pair is not a double; UndoWeights decides how much of each
                // rejected pair's weight change survives.
                while (num[0] == num[1]) {
                    UndoWeights(player);
                    num = GetNum(player);
                }
            } else {

                // The drawn pair is discarded and a double chosen from weightsDouble takes its
                // place, so which face is doubled does not follow the normal weights.
                UndoWeights(player);
                num = GetNumDouble(player);
            }
        }

        if (num[0] == num[1]) {
            // After 40 rolls a double costs 10 instead of 6; from 10 that gives 0, and since rnd
            // is at least 1, no double is kept until non-doubles raise it again.
            doubleWeight[player] = rollCounter[player] > 40 ? doubleWeight[player] - 10 : doubleWeight[player] - 6;
        } else if (doubleWeight[player] < 10) {
            doubleWeight[player]++;
        }



        D1 = num[0] + 1;
        D2 = num[1] + 1;

        // Hotseat rolls stay out of the stored statistics.
        if (!isHotseat)
        {
            SetStat(D1, D2, 1-player);
            SetStat("all", D1, D2, 1 - player);
        }

        // The test override comes after the stats, so the recorded counts reflect the generated
        // pair, not the test values.
        if (TESTNardi.IsTEST) {
            D1 = TESTNardi.D1;
            D2 = TESTNardi.D2;
        }

        rollCounter[player]++;
    }

    /// <summary>
    /// Takes the next pair from the player's queue; when the queue is missing or empty it falls
    /// back to a weighted GetNum draw. Neither path applies double damping.
    /// </summary>
    public static void Roll(bool isHotseat, int player) {

        player = 1 - player;

        byte[] num = new byte[2];

        if(Dices != null && Dices[player] != null && Dices[player].Count > 0) {
            num = Dices[player].Dequeue();
        } else {
            num = GetNum(player);
        }

        D1 = num[0] + 1;
        D2 = num[1] + 1;

        if (!isHotseat) {
            SetStat(D1, D2, 1 - player);
            SetStat("all", D1, D2, 1 - player);
        }

        if (TESTNardi.IsTEST) {
            D1 = TESTNardi.D1;
            D2 = TESTNardi.D2;
        }

        rollCounter[player]++;
    }

    /// <summary>
    /// Fills pregeneratedDices with 100 pairs per player; the Dices queues read by Roll(bool, int)
    /// are not touched.
    /// </summary>
    public static void _GenerateDices() {
        GenerateDices(100);
    }

    /// <summary>
    /// Each _PregenerateDices2 call builds its own 81-pair order, so both players get the same
    /// pairs in different orders.
    /// </summary>
    public static void GenerateDices() {
        Dices[0] = new Queue<byte[]>(_PregenerateDices2().Dices);
        Dices[1] = new Queue<byte[]>(_PregenerateDices2().Dices);
    }

    public static void GenerateDices(int n) {

        for(int i = 0; i < pregeneratedDices.Length; i++) {
            GenerateDicesPlayer(n, i);
        }
    }

    public static void GenerateDicesPlayer(int player) {
        GenerateDicesPlayer(100, player);
    }

    /// <summary>
    /// Draws n pairs through GetNum, which also shifts player p's weights, then shuffles them with
    /// the Shuffle extension before queuing.
    /// </summary>
    public static void GenerateDicesPlayer(int n, int p) {

        int[][] arr = new int[n][];

        for (int i = 0; i < n; i++) {
            arr[i] = GetNum(p).Select<byte, int>(b => b).ToArray();
        }

        pregeneratedDices[p] = new Queue<int[]>(arr.Shuffle());
    }

    /// <summary>
    /// Roulette-wheel draw of two dice. Example with fresh weights of 100 each: the total is 600,
    /// and a value of 250 goes 150, 50, -50, landing on face 2. After each die ManWeights moves
    /// weight off the chosen face onto the others, making a repeat less likely for the second die.
    /// ManWeights keeps the sum, so the total computed once still fits the second die.
    /// </summary>
    static byte[] GetNum(int pl) {

        float totalWeight = weights[pl].Sum();
        float[] val = new float[] { (float)mt.genrand_real1() * totalWeight, (float)mt.genrand_real1() * totalWeight };
        byte[] rnds = new byte[2];

        for (byte i = 0; i < 2; i++) {
            for (byte j = 0; j < 6; j++) {
                val[i] -= weights[pl][j];
                if (val[i] < 0) {
                    rnds[i] = j;
                    break;
                }
            }

            ManWeights(pl, rnds[i]);
        }

        return rnds;
    }

    /// <summary>
    /// Picks one face for a double. Example from fresh weights: picking face 3 sets it to 0 and
    /// raises the other five to 120, so face 3 cannot come up on the very next pick.
    /// </summary>
    static byte[] GetNumDouble(int pl) {

        float totalWeight = weightsDouble[pl].Sum();
        float val = (float)mt.genrand_real1() * totalWeight;
        byte rnd = 0;
        for (byte i = 0; i < 6; i++) {
            val -= weightsDouble[pl][i];
            if (val < 0) {
                rnd = i;
                break;
            }
        }

        ManWeightsDouble(pl, rnd);

        return new byte[] { rnd, rnd };
    }

    /// <summary>
    /// Draws both dice from the same weights but rejects any face found in at least three of the
    /// last five recorded pairs, redrawing until an allowed face comes up; weights are adjusted
    /// once, after the pair. Five pairs give at most ten face counts, so at most three faces can
    /// reach three and at least three stay allowed.
    /// </summary>
    static byte[] GetNums(int pl) {

        float totalWeight = weights[pl].Sum();
        bool[] allowDouble = new bool[] { true, true, true, true, true, true };
        bool[] isGot = new bool[2];
        
        byte[] nums = new byte[2];
        
        if (prevFiveDices != null && prevFiveDices.Count > 0) {
            byte[] doubleCounter = new byte[6];
            for (byte i = 0; i < 6; i++) {
                foreach (byte[] prevDice in prevFiveDices) {
                    if (prevDice[0] == i || prevDice[1] == i) {
                        doubleCounter[i]++;
                    }
                }
                if (doubleCounter[i] >= 3) {
                    allowDouble[i] = false;
                }
            }
        }

        for (byte i = 0; i < 2; i++) {
            while (!isGot[i]) {
                float val = (float)mt.genrand_real1() * totalWeight;
                for (byte j = 0; j < 6; j++) {
                    val -= weights[pl][j];
                    if (val < 0) {
                        if (allowDouble[j]) {
                            nums[i] = j;
                            isGot[i] = true;
                        }
                        break;
                    }
                }
            }
        }

        // Keeps the window at five pairs.
        if (prevFiveDices.Count == 5)
        {
            prevFiveDices.Dequeue();
        }
        prevFiveDices.Enqueue(nums);

        ManWeights(pl, nums);

        return nums;
    }

    /// <summary>
    /// Reorders the list by repeatedly taking an acceptable pair from it via GetNumsFromPool; the
    /// input list ends empty and the result holds the same pair arrays. The window is cleared first
    /// so earlier picks do not constrain the new order.
    /// </summary>
    static List<byte[]> SmartShuffle2(List<byte[]> list) {
        List<byte[]> pool = new List<byte[]>();

        prevFiveDices.Clear();

        while(list.Count > 0) {
            int rand;
            byte[] dice = GetNumsFromPool(list, out rand );
            list.RemoveAt(rand);
            pool.Add(dice);
        }

        return pool;
    }

    /// <summary>
    /// Picks a random pair whose faces each appear in fewer than two of the last five chosen pairs
    /// and returns its index through rand so the caller can remove it. The 50-try cap matters: five
    /// non-double pairs can block five faces, leaving no acceptable non-double, and the pair from
    /// the 50th try is then returned anyway. A list of one is always accepted; an empty list makes
    /// list[rand] throw.
    /// </summary>
    static byte[] GetNumsFromPool(List<byte[]> list, out int rand) {

        bool[] allowDouble = new bool[] { true, true, true, true, true, true };
        bool[] isGot = new bool[2];

        byte[] nums = new byte[2];

        if (prevFiveDices != null && prevFiveDices.Count > 0) {
            byte[] doubleCounter = new byte[6];
            for (byte i = 0; i < 6; i++) {
                foreach (byte[] prevDice in prevFiveDices) {
                    if (prevDice[0] == i || prevDice[1] == i) {
                        doubleCounter[i]++;
                    }
                }
                if (doubleCounter[i] >= 2) {
                    allowDouble[i] = false;
                }
            }
        }

        rand = 0;

        int iters = 0;
        while(!isGot[0] || !isGot[1]) {
            iters++;
            if(iters > 50) {
                break;
            }

            rand = mt.genrand_N(list.Count);
            nums = list[rand];

            isGot[0] = allowDouble[nums[0]];
            isGot[1] = allowDouble[nums[1]];

            if (!isGot[0] || !isGot[1]) {
                if (list.Count == 1) {
                    isGot[0] = true;
                    isGot[1] = true;
                }
            }
        }

        // Keeps the window at five pairs.
        if (prevFiveDices.Count == 5) {
            prevFiveDices.Dequeue();
        }
        prevFiveDices.Enqueue(nums);

        return nums;
    }

    /// <summary>
    /// Builds the fixed table of 0-based faces from index ranges: 81 pairs holding each double
    /// exactly once, at indices 0, 7, 14, 21, 28 and 35, and 75 non-doubles.
    /// </summary>
    static byte[][] DumbGenerate() {
        int arrCount = 81;

        byte[][] dices = new byte[arrCount][];

        for (int i = 0; i < arrCount; i++) {
            dices[i] = new byte[2];
        }

        for (int i = 0; i < dices.Length; i++) {
            if (i == 0)
            {
                dices[i] = new byte[] { 0, 0 };
            }
            else if (i < 4)
            {
                dices[i] = new byte[] { 0, 1 };
            }
            else if (i < 7)
            {
                dices[i] = new byte[] { 0, 2 };
            }
            else if (i == 7)
            {
                dices[i] = new byte[] { 1, 1 };
            }
            else if (i < 11)
            {
                dices[i] = new byte[] { 0, 3 };
            }
            else if (i < 14)
            {
                dices[i] = new byte[] { 0, 4 };
            }
            else if (i == 14)
            {
                dices[i] = new byte[] { 2, 2 };
            }
            else if (i < 18)
            {
                dices[i] = new byte[] { 0, 5 };
            }
            else if (i < 21)
            {
                dices[i] = new byte[] { 1, 2 };
            }
            else if (i == 21)
            {
                dices[i] = new byte[] { 3, 3 };
            }
            else if (i < 25)
            {
                dices[i] = new byte[] { 1, 3 };
            }
            else if (i < 28)
            {
                dices[i] = new byte[] { 1, 4 };
            }
            else if (i == 28)
            {
                dices[i] = new byte[] { 4, 4 };
            }
            else if (i < 32)
            {
                dices[i] = new byte[] { 1, 5 };
            }
            else if (i < 35)
            {
                dices[i] = new byte[] { 2, 3 };
            }
            else if (i == 35)
            {
                dices[i] = new byte[] { 5, 5 };
            }
            else if (i < 39)
            {
                dices[i] = new byte[] { 2, 4 };
            }
            else if (i < 42)
            {
                dices[i] = new byte[] { 2, 5 };
            }
            else if (i < 45)
            {
                dices[i] = new byte[] { 3, 4 };
            }
            else if (i < 48)
            {
                dices[i] = new byte[] { 3, 5 };
            }
            else if (i < 51)
            {
                dices[i] = new byte[] { 4, 5 };
            }
            else if (i < 53)
            {
                dices[i] = new byte[] { 1, 0 };
            }
            else if (i < 55)
            {
                dices[i] = new byte[] { 2, 0 };
            }
            else if (i < 57)
            {
                dices[i] = new byte[] { 3, 0 };
            }
            else if (i < 59)
            {
                dices[i] = new byte[] { 4, 0 };
            }
            else if (i < 61)
            {
                dices[i] = new byte[] { 5, 0 };
            }
            else if (i < 63)
            {
                dices[i] = new byte[] { 2, 1 };
            }
            else if (i < 65)
            {
                dices[i] = new byte[] { 3, 1 };
            }
            else if (i < 67)
            {
                dices[i] = new byte[] { 4, 1 };
            }
            else if (i < 69)
            {
                dices[i] = new byte[] { 5, 1 };
            }
            else if (i < 71)
            {
                dices[i] = new byte[] { 3, 2 };
            }
            else if (i < 73)
            {
                dices[i] = new byte[] { 4, 2 };
            }
            else if (i < 75)
            {
                dices[i] = new byte[] { 5, 2 };
            }
            else if (i < 77)
            {
                dices[i] = new byte[] { 4, 3 };
            }
            else if (i < 79)
            {
                dices[i] = new byte[] { 5, 3 };
            }
            else if (i < 81)
            {
                dices[i] = new byte[] { 5, 4 };
            }
        }

        return dices;
    }

    /// <summary>
    /// Returns a pool of the same length that keeps firstPool's doubles, the same arrays, and
    /// replaces every non-double with a fresh non-double drawn from slot 1's weights, which shifts
    /// those weights. The new pairs are then nudged until their 0-based pip total is within 5 of
    /// the replaced ones, and exact where the final one-step change finds room.
    /// </summary>
    static byte[][] EqualPoolOfDices(byte[][] firstPool) {
        List<byte[]> doubles = new List<byte[]>();
        int pips = 0;
        foreach (byte[] d in firstPool) {
            if (d[0] == d[1]) {
                doubles.Add(d);
            } else {
                pips += d[0] + d[1];
            }
        }

        // ct counts the non-doubles to replace.
        int ct = firstPool.Length - doubles.Count;

        byte[][] mutable = new byte[ct][];
        byte[] dice = new byte[2];

        for (short j = 0; j < mutable.Length; j++) {
            dice = GetNum(1);

            // Doubles are rejected and redrawn, so each replacement is a non-double when drawn.
            while (dice[0] == dice[1]) {
                UndoWeights(1);
                dice = GetNum(1);
            }

            mutable[j] = dice;
        }

        int pipCount = mutable.Sum<byte[]>(x => x[0] + x[1]);

        int difPips = pips - pipCount;
        // Moves one random pair toward the target until the gap is under 6. Example: pips 100
        // against pipCount 110 gives difPips -10, so each face of a random pair is lowered by
        // mt.genrand_N of its own value; a positive gap raises each face by genrand_N of its
        // distance to 5.
        while (Mathf.Abs(difPips) >= 6) {
            int i = mt.genrand_N(mutable.Length);
            if (difPips < 0) {
                mutable[i][0] -= (byte)mt.genrand_N(mutable[i][0]);
                mutable[i][1] -= (byte)mt.genrand_N(mutable[i][1]);
            } else {
                mutable[i][0] += (byte)mt.genrand_N(5 - mutable[i][0]);
                mutable[i][1] += (byte)mt.genrand_N(5 - mutable[i][1]);
            }

            // If the nudge made a double, its faces are pushed one apart when both have room.
            if(mutable[i][0] == mutable[i][1] && mutable[i][0] > 0 && mutable[i][1] < 5) {
                mutable[i][0]++;
                mutable[i][1]--;
            }

            pipCount = mutable.Sum<byte[]>(x => x[0] + x[1]);
            difPips = pips - pipCount;
        }

        // Closes a remaining gap of 1 to 5 by adding it to a face of the first pair where the
        // result stays within 0..5 and does not equal its partner; if no pair fits, the gap stays.
        if(Mathf.Abs(difPips) < 6 && Mathf.Abs(difPips) > 0) {
            for (int i = 0; i < mutable.Length; i++) {
                if (mutable[i][0] + difPips < 6 && mutable[i][0] + difPips > -1 && mutable[i][0] + difPips != mutable[i][1]) {
                    mutable[i][0] = (byte)(mutable[i][0] + difPips);
                    break;
                } else if (mutable[i][1] + difPips < 6 && mutable[i][1] + difPips > -1 && mutable[i][1] + difPips != mutable[i][0]) {
                    mutable[i][1] = (byte)(mutable[i][1] + difPips);
                    break;
                }
            }
        }

        pipCount = mutable.Sum<byte[]>(x => x[0] + x[1]);
        difPips = pips - pipCount;

        byte[][] poolOfDices = new byte[firstPool.Length][];

        // With at least minInitDoubles doubles, the pool is cut into blocks of 5 and the doubles
        // are spread over maxInitDoubles shuffled block slots, at most one per block at a random
        // position inside it. isDouble has maxInitDoubles entries, so this layout needs at most 8
        // doubles and a pool of at most 40 pairs, the init pool size PregenerateDices uses.
        if (doubles.Count >= minInitDoubles) {

            bool[] isDouble = new bool[maxInitDoubles];
            for(int i = 0; i < doubles.Count; i++) {
                isDouble[i] = true;
            }
            isDouble = isDouble.Shuffle();

            HashSet<int> insPos = new HashSet<int>();

            int rndInt;
            int pos = 0;
            int doubleCounter = 0;
            int mutableCounter = 0;
            int mCounter = 0;
            int boxCount = 5;
            int blockIndex = 0;
            for (int i = 0; i < poolOfDices.Length; i++) {
                if (doubleCounter == 0) {
                    // doubleCounter counts 4 down to 0, so a new block of 5 starts every fifth
                    // index, at positions 5 * blockIndex to 5 * blockIndex + 4.
                    doubleCounter = 4;
                    if(isDouble[blockIndex]) {
                        rndInt = UnityEngine.Random.Range(0, boxCount);
                        pos = rndInt + (boxCount * blockIndex);
                        // The double's slot lies in the block that starts at i, so it is at or
                        // after i: it is filled before the loop reaches it and is skipped there.
                        poolOfDices[pos] = doubles[mCounter];
                        insPos.Add(pos);

                        mCounter++;
                    }
                    blockIndex++;
                } else {
                    doubleCounter--;
                }

                // Every other slot takes the next replacement in order.
                if (!insPos.Contains(i)) {
                    poolOfDices[i] = mutable[mutableCounter];
                    mutableCounter++;
                }
            }
        } else {
            // With fewer doubles, as always for mini pools, which hold at most one, replacements
            // and doubles are shuffled together.
            List<byte[]> tmp = new List<byte[]>(mutable);
            tmp.AddRange(doubles);
            poolOfDices = tmp.ToArray().Shuffle();
        }

        return poolOfDices;
    }

    /// <summary>
    /// This returns two sequences: the raw pool followed by mini pools, and the same layout run
    /// through EqualPoolOfDices. For example, with 75, 40 and 5 it makes (75 - 40) / 5 = 7 mini
    /// pools.
    /// </summary>
    public static byte[][][] PregenerateDices(int numOfPair, int initPoolAmount, int miniPoolAmount) {
        byte[][] dicesPool = new byte[initPoolAmount][];
        byte[][] dicesPoolMutated;

        // Pairs beyond a whole number of mini pools are dropped: 76, 40 and 5 still give (76 - 40)
        // / 5 = 7.
        int numOfMiniPools = numOfPair > initPoolAmount ? ((numOfPair - initPoolAmount) / miniPoolAmount) : 0;
        List<byte[][]> miniPools = new List<byte[][]>(numOfMiniPools);
        List<byte[][]> miniPoolsMutated = new List<byte[][]>(numOfMiniPools);
        // Builds the init pool from slot 0's weights with damping like _Roll's, except a double
        // costs 5 and a kept double is GetNum's own pair, not a GetNumDouble pick.
        for (short i = 0; i < dicesPool.Length; i++) {

            dicesPool[i] = GetNum(0);

            bool isDouble = dicesPool[i][0] == dicesPool[i][1];
            if (isDouble) {
                int rnd = UnityEngine.Random.Range(0, 10) + 1;
                if (rnd > doubleWeight[0]) {
                    while (dicesPool[i][0] == dicesPool[i][1]) {
                        UndoWeights(0);
                        dicesPool[i] = GetNum(0);
                    }
                }
            }

            if (dicesPool[i][0] == dicesPool[i][1]) {
                doubleWeight[0] -= 5;
            } else if (doubleWeight[0] < 10) {
                doubleWeight[0]++;
            }
        }

        byte[] d = new byte[2];

        // Capacity was set to numOfMiniPools, so this builds that many pools; within each, only
        // the first double drawn is kept and later ones are redrawn.
        for (short i = 0; i < miniPools.Capacity; i++) {
            bool doubleFirst = false;
            miniPools.Add(new byte[miniPoolAmount][]);
            for (short j = 0; j < miniPools[i].Length; j++) {

                d = GetNum(0);

                if (d[0] == d[1]) {
                    if (!doubleFirst) {
                        doubleFirst = true;
                    } else {
                        while (d[0] == d[1]) {
                            UndoWeights(0);
                            d = GetNum(0);
                        }
                    }
                }

                miniPools[i][j] = d;

            }
        }

        int doubleCounter = 0;

        List<int> doublePos = new List<int>();

        for (int i = 0; i < dicesPool.Length; i++) {
            if (dicesPool[i][0] == dicesPool[i][1]) {
                doubleCounter++;

                doublePos.Add(i);
            }
        }

        // Forces the init pool to hold between minInitDoubles and maxInitDoubles doubles.
        if (doubleCounter < minInitDoubles) {
            int difDoubles = minInitDoubles - doubleCounter;
            int[] doublesRND = new int[difDoubles];
            int c = 0;
            while (c < difDoubles) {
                // The fixed 0..39 range and the 2..37 bounds need an init pool of 40 pairs; a new
                // double is made only where the two neighbours on each side are non-doubles, by
                // copying the first face onto the second.
                int rnd = UnityEngine.Random.Range(0, 40);
                if (dicesPool[rnd][0] != dicesPool[rnd][1] && rnd > 1 && rnd < 38 && !doublesRND.Contains(rnd)) {
                    if (dicesPool[rnd - 1][0] != dicesPool[rnd - 1][1] && dicesPool[rnd + 1][0] != dicesPool[rnd + 1][1] &&
                        dicesPool[rnd - 2][0] != dicesPool[rnd - 2][1] && dicesPool[rnd + 2][0] != dicesPool[rnd + 2][1]) {

                        dicesPool[rnd][1] = dicesPool[rnd][0];
                        doublesRND[c] = rnd;
                        c++;
                    }
                }
            }
        } else if (doubleCounter > maxInitDoubles) {
            // For too many doubles, random doubles are broken by moving their first face one step,
            // down unless it is already 0.
            int difDoubles = doubleCounter - maxInitDoubles;
            int[] doublesRND = new int[difDoubles];
            int c = 0;
            while (c < difDoubles) {
                int rnd = UnityEngine.Random.Range(0, doublePos.Count);
                if (dicesPool[doublePos[rnd]][0] == dicesPool[doublePos[rnd]][1] && !doublesRND.Contains(rnd)) {
                    if (dicesPool[doublePos[rnd]][0] > 0) {
                        dicesPool[doublePos[rnd]][0]--;
                    } else {
                        dicesPool[doublePos[rnd]][0]++;
                    }

                    doublesRND[c] = rnd;
                    c++;
                }
            }
        }

        // Both returned sequences share one layout: the init pool first, then each mini pool in
        // order.
        dicesPoolMutated = EqualPoolOfDices(dicesPool);

        List<byte[]> combo = new List<byte[]>(dicesPool);
        List<byte[]> comboMutated = new List<byte[]>(dicesPoolMutated);

        for (short i = 0; i < miniPools.Count; i++) {
            miniPoolsMutated.Add(EqualPoolOfDices(miniPools[i]));

            combo.AddRange(miniPools[i]);
            comboMutated.AddRange(miniPoolsMutated[i]);
        }

        return new byte[][][] { combo.ToArray(), comboMutated.ToArray() };
    }

    /// <summary>
    /// Builds one 81-pair sequence. SmartShuffle2 reorders the 75 non-doubles of dumbDices, and one
    /// random double goes into the first ten positions. The other five go in at offsets that step
    /// back from 76 by 7 plus a random amount each time, so doubles spread from the end toward the
    /// front with gaps. DoubleCount and Pips stay 0.
    /// </summary>
    private static DicesData _PregenerateDices2() {

        // Only the list is copied: the non-double pairs are the dumbDices arrays themselves, so
        // they must not be changed in place.
        List<byte[]> tmpPool = new List<byte[]>(dumbDices);

        int originalCount = tmpPool.Count;

        tmpPool.RemoveAll(d => d[0] == d[1]);
        tmpPool = SmartShuffle2(tmpPool);
        List<byte[]> doublePool = new List<byte[]>(6);

        for (byte i = 0; i < 6; i++) {
            doublePool.Add(new byte[] { i, i });
        }

        int doublePosOffset = (originalCount - 5);

        for (int i = 0; i < 6; i++) {
            if(i == 0) {

                int randDouble = mt.genrand_N(doublePool.Count);

                int rand = mt.genrand_N(10);

                tmpPool.Insert(rand, doublePool[randDouble]);
                doublePool.RemoveAt(randDouble);
            } else {
                doublePosOffset = doublePosOffset - mt.genrand_N(7) - 7;

                int randDouble = mt.genrand_N(doublePool.Count);

                tmpPool.Insert(doublePosOffset, doublePool[randDouble]);

                doublePool.RemoveAt(randDouble);
            }
        }

        return new DicesData() { Dices = tmpPool.ToArray(), DoubleCount = 0, Pips = 0 };
    }

    /// <summary>
    /// Prints 0-based pairs as 1-based faces joined by ':'.
    /// </summary>
    public static string DebugDices(byte[][] dices) {
        string[] darr = new string[dices.Length];
        for (int i = 0; i < darr.Length; i++) {
            darr[i] = string.Join(":", new List<byte>(dices[i]).ConvertAll(x => (x+1).ToString()).ToArray());
        } 

        return ru.galnenex.utils.U.ToString(darr) ;
    }

    /// <summary>
    /// Prints int pairs as stored, without the +1 of the byte overload.
    /// </summary>
    public static string DebugDices(int[][] dices) {
        string[] darr = new string[dices.Length];
        for (int i = 0; i < darr.Length; i++) {
            darr[i] = string.Join(":", new List<int>(dices[i]).ConvertAll(x => x.ToString()).ToArray());
        }

        return ru.galnenex.utils.U.ToString(darr);
    }

    /// <summary>
    /// Moves decr off the chosen face and splits it evenly over the other five, keeping the total.
    /// Example from the reset state: choosing face 2 leaves it at 95 and the rest at 101, and its
    /// decrement grows to 10, while the others stay at 5 since a decrement of 5 is never halved.
    /// Drawing face 2 again takes 10 more; drawing another face halves it back to 5.
    /// </summary>
    static void ManWeights(int pl, byte rng) {

        float decr = decrs[pl][rng];
        weights_old[pl] = (float[])weights[pl].Clone();
        weights[pl][rng] -= decr;

        decrs[pl][rng] *= 2;

        for (byte i = 0; i < 6; i++) {
            if (i != rng) {
                if(decrs[pl][i] != 5)
                    decrs[pl][i] /= 2;
                weights[pl][i] += decr / (weights[pl].Length - 1);
            }
        }
    }

    /// <summary>
    /// Pair version used by GetNums. For each die, every face outside the pair gains that die's
    /// decrement over five and has its own decrement halved unless it is 5, so untouched faces are
    /// halved twice per pair. A double takes its decrement twice and quadruples it.
    /// </summary>
    static void ManWeights(int pl, byte[] rng) {

        float[] decr = new float[] { decrs[pl][rng[0]], decrs[pl][rng[1]] };
        weights_old[pl] = (float[])weights[pl].Clone();
        weights[pl][rng[0]] -= decr[0];
        weights[pl][rng[1]] -= decr[1];

        decrs[pl][rng[0]] *= 2;
        decrs[pl][rng[1]] *= 2;

        for (byte j = 0; j < 2; j++) {
            for (byte i = 0; i < 6; i++) {
                if (i != rng[0] && i != rng[1]) {
                    if (decrs[pl][i] != 5)
                        decrs[pl][i] /= 2;
                    weights[pl][i] += decr[j] / (weights[pl].Length - 1);
                }
            }
        }
    }

    /// <summary>
    /// decrsDouble never changes here, so each pick moves 100 off one face and 20 (100 / 5, integer
    /// division) onto each other face; the clamp at 0 can make the total grow.
    /// </summary>
    static void ManWeightsDouble(int pl, byte rng) {

        weightsDouble[pl][rng] -= decrsDouble[pl][rng];
        weightsDouble[pl][rng] = weightsDouble[pl][rng] < 0 ? 0 : weightsDouble[pl][rng];
        
        for (byte i = 0; i < 6; i++) {
            if (i != rng) {
                weightsDouble[pl][i] += decrsDouble[pl][rng] / (weightsDouble[pl].Length - 1);
            }
        }
    }

    /// <summary>
    /// Restores the snapshot from the latest ManWeights call; after GetNum that is the state after
    /// the first die, not before the pair.
    /// </summary>
    static void UndoWeights(int pl) {

        weights[pl] = weights_old[pl];
    }

    /// <summary>
    /// Records into the game set.
    /// </summary>
    static void SetStat(int d1, int d2, int player) {
        SetStat("game",  d1, d2, player);
    }

    /// <summary>
    /// me selects slot 1 and DispMPU, otherwise slot 0 and DispMPOpp; faces are 1-based.
    /// </summary>
    public static void SetStatOnline(int d1, int d2, bool me) {
        if(me) {
            NumOfRollsMP[1]++;
            DispMPU[d1 - 1][d2 - 1]++;
        } else {
            NumOfRollsMP[0]++;
            DispMPOpp[d1 - 1][d2 - 1]++;
        }
    }

    /// <summary>
    /// Increments one cell and the roll counter of the chosen set, then rewrites the whole 6x6
    /// matrix to PlayerPrefs as 36 comma-separated 'row:col:count' entries with 1-based row and
    /// column, plus the counter under its own key. Example: stat "game" and player 1 write
    /// dispers_game1 and dispers_ctr_game1. Any stat other than "game" uses the all-time matrices.
    /// </summary>
    static void SetStat(string stat, int d1, int d2, int player) {
        string[] statRow = new string[Disp.Length];
        int ctr = 0;
        // Player 1 maps to Disp and DispGame, any other value to DispAI and DispAIGame.
        if (player == 1) {

            if (stat == "game") {
                DispGame[d1 - 1][d2 - 1]++;
                NumOfRollsGame[player] += 1;
                ctr = NumOfRollsGame[player];
            } else {
                Disp[d1 - 1][d2 - 1]++;
                NumOfRolls[player] += 1;
                ctr = NumOfRolls[player];
            }

            for (int i = 0; i < Disp.Length; i++) {
                string[] arr = new string[Disp[i].Length];
                for (int j = 0; j < Disp[i].Length; j++) {
                    if (stat == "game")
                        arr[j] = (i + 1).ToString() + ":" + (j + 1).ToString() + ":" + DispGame[i][j].ToString();
                    else
                        arr[j] = (i + 1).ToString() + ":" + (j + 1).ToString() + ":" + Disp[i][j].ToString();
                }
                statRow[i] = string.Join(",", arr);
            }
        } else {
            if (stat == "game") {
                DispAIGame[d1 - 1][d2 - 1]++;
                NumOfRollsGame[player] += 1;
                ctr = NumOfRollsGame[player];
            } else {
                DispAI[d1 - 1][d2 - 1]++;
                NumOfRolls[player] += 1;
                ctr = NumOfRolls[player];
            }

            for (int i = 0; i < DispAI.Length; i++) {
                string[] arr = new string[DispAI[i].Length];
                for (int j = 0; j < DispAI[i].Length; j++) {
                    if (stat == "game")
                        arr[j] = (i + 1).ToString() + ":" + (j + 1).ToString() + ":" + DispAIGame[i][j].ToString();
                    else
                        arr[j] = (i + 1).ToString() + ":" + (j + 1).ToString() + ":" + DispAI[i][j].ToString();
                }
                statRow[i] = string.Join(",", arr);
            }
        }

        // Each roll saves immediately.
        PlayerPrefs.SetString("dispers_" + stat + player.ToString(), String.Join(",", statRow));
        PlayerPrefs.SetString("dispers_ctr_" + stat + player.ToString(), ctr.ToString());
        PlayerPrefs.Save();
    }

    static void GetStat(int player) {
        GetStat("game", player);
    }

    /// <summary>
    /// Reverses SetStat's format: rows and entries share ',', so one split yields the 36
    /// 'row:col:count' tokens directly. A missing key leaves the matrices as they are, and a
    /// malformed token makes int.Parse throw. The counter is reassigned for every token with the
    /// same value.
    /// </summary>
    static void GetStat(string stat, int player) {
        string ss = PlayerPrefs.GetString("dispers_" + stat + player.ToString(), string.Empty);
        string ct = PlayerPrefs.GetString("dispers_ctr_" +  stat + player.ToString(), "0");

        if (ss.Length > 0) {

            string[] arrs = ss.Split(',');
            for (int a = 0; a < arrs.Length; a++) {
                if (arrs[a].Length > 0) {
                    string[] ss2 = arrs[a].Split(':');
                    int i = 0;
                    int j = 0;
                    int k = 0;
                    if (player == 1) {
                        if (stat == "game") {
                            i = int.Parse(ss2[0]) - 1;
                            j = int.Parse(ss2[1]) - 1;
                            k = int.Parse(ss2[2]);
                            DispGame[i][j] = k;
                            NumOfRollsGame[player] = int.Parse(ct);
                        } else {
                            i = int.Parse(ss2[0]) - 1;
                            j = int.Parse(ss2[1]) - 1;
                            k = int.Parse(ss2[2]);
                            Disp[i][j] = k;
                            NumOfRolls[player] = int.Parse(ct);
                        }
                    } else {
                        if (stat == "game") {
                            i = int.Parse(ss2[0]) - 1;
                            j = int.Parse(ss2[1]) - 1;
                            k = int.Parse(ss2[2]);
                            DispAIGame[i][j] = k;
                            NumOfRollsGame[player] = int.Parse(ct);
                        } else {
                            i = int.Parse(ss2[0]) - 1;
                            j = int.Parse(ss2[1]) - 1;
                            k = int.Parse(ss2[2]);
                            DispAI[i][j] = k;
                            NumOfRolls[player] = int.Parse(ct);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears only the game set, for both players, from PlayerPrefs and memory, then rebuilds
    /// queues, weights and counters through ResetDices; the all-time set is kept.
    /// </summary>
    public static void ResetGameStat() {

        PlayerPrefs.DeleteKey("dispers_game0");
        PlayerPrefs.DeleteKey("dispers_game1");
        PlayerPrefs.DeleteKey("dispers_ctr_game0");
        PlayerPrefs.DeleteKey("dispers_ctr_game1");

        PlayerPrefs.Save();

        for (int i = 0; i < DispGame.Length; i++) {
            Array.Clear(DispGame[i], 0, DispGame[i].Length);
            Array.Clear(DispAIGame[i], 0, DispAIGame[i].Length);
        }

        ResetDices();
    }

    /// <summary>
    /// GenerateDices uses only the pool shuffle, not the weights, so it can run before
    /// ResetWeights. doubleWeight 10 means the next double in _Roll is always kept.
    /// </summary>
    static void ResetDices() {
        GenerateDices();
        ResetWeights();
        NumOfRollsGame = new int[2];
        NumOfRollsMP = new int[2];
        doubleWeight = new int[] { 10, 10 };
        rollCounter = new int[2];
    }

    /// <summary>
    /// Gives every face weight 100 with decrement 5, and every double weight 100 with decrement
    /// 100.
    /// </summary>
    static void ResetWeights() {
        for (int i = 0; i < 2; i++) {
            weights[i] = new float[] { 100f, 100f, 100f, 100f, 100f, 100f };
            weightsDouble[i] = new float[] { 100f, 100f, 100f, 100f, 100f, 100f };
            decrs[i] = new int[] { 5, 5, 5, 5, 5, 5 };
            decrsDouble[i] = new int[] { 100, 100, 100, 100, 100, 100 };
        }
    }

    /// <summary>
    /// Return type of _PregenerateDices2, where only Dices is filled.
    /// </summary>
    public struct DicesData {
        public byte[][] Dices;
        public int DoubleCount;
        public int Pips;
    }

    #region BASIC

    /// <summary>
    /// Returns a key-value fragment without braces, e.g. "dices":[3,5] for D1 3 and D2 5, to be
    /// placed inside a larger JSON object.
    /// </summary>
    public static string ToJsonString() {
        return string.Format("\"dices\":[{0}]", (string.Join(",",new string[] {
            D1.ToString(),
            D2.ToString()
        })));
    }

    /// <summary>
    /// 'new' hides object.ToString for static calls; reports the current faces.
    /// </summary>
    public static new string ToString() {
        return string.Format("[Dice] D1: {0}, D2: {1}", D1.ToString(), D2.ToString());

    }

    #endregion
}
