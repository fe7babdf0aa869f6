/*
 * Holds the outcome of one finished game: a win flag, both players' names, a result text, win
 * amounts, score, balances, ranks with their changes, an end-game data object and a result state.
 * The constructor copies each argument into its matching field, and ToString formats only the
 * flag, names, result text, state and score.
 */
using UnityEngine;

public class GameResult
{
    public bool Result;
    public string MyName;
    public string OppName;
    public string ResultString;
    public float MyWinAmount; public float OppWinAmount;
    public int Score;
    public int MyBalance;
    public int OppBalance;
    public int MyRank; public int OppRank;
    public int MyRankDelta; public int OppRankDelta;
    public EndGameData Data;
    public GameResultState ResultState;

    /// <summary>
    /// Score and both balances default to -1, while amounts, ranks and rank changes default to 0,
    /// so omitted balances read as -1 rather than 0.
    /// </summary>
    public GameResult(bool res, GameResultState resst, string myName = "", string oppName = "", string resstr = "",
        float winam = 0, float oppwinam = 0, int score = -1, int bal = -1, int oppbal = -1,
        int myrank = 0, int myrankd = 0, int opprank = 0, int opprankd = 0, EndGameData data = null)
    {
        Result = res;
        MyName = myName;
        OppName = oppName;
        ResultString = resstr;
        ResultState = resst;
        MyWinAmount = winam;
        OppWinAmount = oppwinam;
        MyRank = myrank;
        MyRankDelta = myrankd;
        OppRank = opprank;
        OppRankDelta = opprankd;
        Score = score;
        MyBalance = bal;
        OppBalance = oppbal;
        Data = data;
    }

    public override string ToString()
    {
        return string.Format("Result: {0}, MyName: {1}, OppName: {2}, ResultString: {3}, ResultState: {4}, Score: {5}", Result, MyName, OppName, ResultString, ResultState, Score);
    }
}
