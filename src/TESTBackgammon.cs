/*
 * Builds a test board layout in static arrays. SetChips starts from a default layout of 15 chips
 * per side, lets the caller's arrays override it from the first chip onward, then fills per-point
 * owners, counts, and each chip's point and stack height. SetTestChips pads short inputs with 0
 * for white and 23 for black, so no default position survives.
 */
using System;
public static class TESTBackgammon
{
  public static int D1;
  public static int D2;
  public static int FD1;
  public static int FD2;
  public static bool IsTEST;
  public static bool IsTESTPhoton;
  /// <summary>
  /// Slots 0–14 hold white chips and slots 15–29 hold black ones, matching the starting values of
  /// wc and bc in SetChips.
  /// </summary>
  public static int[] ChipPos = new int[30];
  public static int[] ChipVertPos = new int[30];
  /// <summary>
  /// For each point, UnitPlayer is -1 when empty, 0 for white and 1 for black, and UnitCount is the
  /// number of chips there; positions index these arrays, so they must be 0–27.
  /// </summary>
  public static int[] UnitPlayer = new int[28];
  public static int[] UnitCount = new int[28];
  private static int wc;
  private static int bc = 15;

  public static TESTBackgammon.FirstPlayer FP
  {
    set
    {
      switch (value)
      {
        case TESTBackgammon.FirstPlayer.White:
          TESTBackgammon.FD1 = 6;
          TESTBackgammon.FD2 = 1;
          break;
        case TESTBackgammon.FirstPlayer.Black:
          TESTBackgammon.FD1 = 1;
          TESTBackgammon.FD2 = 6;
          break;
        default:
          TESTBackgammon.FD1 = 1;
          TESTBackgammon.FD2 = 6;
          break;
      }
    }
  }

  public static void SetTestChips(int[] whitePosIn, int[] blackPosIn)
  {
    int[] whitePos = new int[15];
    int[] blackPos = new int[15];
    for (int index = 0; index < whitePos.Length; ++index)
    {
      whitePos[index] = 0;
      blackPos[index] = 23;
    }
    // Input longer than 15 makes Array.Copy throw, while shorter input keeps the padding; for
    // example, white {5} becomes {5,0,0,…}.
    Array.Copy(whitePosIn, whitePos, whitePosIn.Length);
    Array.Copy(blackPosIn, blackPos, blackPosIn.Length);
    TESTBackgammon.SetChips(whitePos, blackPos);
  }

  public static void SetChips(int[] whitePosIn, int[] blackPosIn)
  {
    int[] whitePos = new int[15]
    {
      0,
      0,
      11,
      11,
      11,
      11,
      11,
      16,
      16,
      16,
      18,
      18,
      18,
      18,
      18
    };
    int[] blackPos = new int[15]
    {
      23,
      23,
      12,
      12,
      12,
      12,
      12,
      7,
      7,
      7,
      5,
      5,
      5,
      5,
      5
    };
    // Only the first Length entries are replaced, so white {3} gives {3,0,11,11,…}.
    Array.Copy(whitePosIn, whitePos, whitePosIn.Length);
    Array.Copy(blackPosIn, blackPos, blackPosIn.Length);
    TESTBackgammon.wc = 0;
    TESTBackgammon.bc = 15;
    for (int index = 0; index < TESTBackgammon.UnitPlayer.Length; ++index)
    {
      TESTBackgammon.UnitPlayer[index] = -1;
      TESTBackgammon.UnitCount[index] = 0;
    }
    for (int index = 0; index < whitePos.Length; ++index)
    {
      TESTBackgammon.UnitPlayer[whitePos[index]] = 0;
      ++TESTBackgammon.UnitCount[whitePos[index]];
      TESTBackgammon.ChipPos[TESTBackgammon.wc] = whitePos[index];
      // A chip's stack height is the count on its point before it was added, so the five default
      // white chips on point 11 get heights 0 to 4.
      TESTBackgammon.ChipVertPos[TESTBackgammon.wc] = TESTBackgammon.UnitCount[whitePos[index]] - 1;
      ++TESTBackgammon.wc;
    }
    for (int index = 0; index < blackPos.Length; ++index)
    {
      TESTBackgammon.UnitPlayer[blackPos[index]] = 1;
      ++TESTBackgammon.UnitCount[blackPos[index]];
      TESTBackgammon.ChipPos[TESTBackgammon.bc] = blackPos[index];
      TESTBackgammon.ChipVertPos[TESTBackgammon.bc] = TESTBackgammon.UnitCount[blackPos[index]] - 1;
      ++TESTBackgammon.bc;
    }
  }

  public enum FirstPlayer
  {
    White,
    Black,
  }
}
