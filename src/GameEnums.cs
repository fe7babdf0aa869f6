/// <summary>
/// Where the doubling cube stands in a turn. Saved as a number, so the order stays.
/// </summary>
public enum DoubleState
{
    None,
    ReqDouble,
    ResponseDouble,
    ResponseBeaver
}

/// <summary>
/// How a game ended, for the player who reads it. The first four end a game against the computer.
/// </summary>
public enum GameResultState
{
    WinGame,
    LoseGame,
    ResignCorrect,
    ResignIncorrect,
    Leave,
    TimeOut,
    MeWin,
    MeLose,
    MeMarsWin,
    MeMarsLoss,
    MeMacWin,
    MeMacLoss,
    MeWinLong,
    MeLoseLong,
    Win,
    WinByTimeOut,
    Lose,
    LoseByTimeOut,
    WinByLeave,
    LoseByRejectDouble,
    WinByRejectDouble
}

/// <summary>
/// The kind of an online game, sent to the server as its number.
/// </summary>
public enum GameType
{
    SimpleGame,
    MoneyGame,
    FriendGame,
    TournamentGame
}

/// <summary>
/// The data that came with the end of an online game: the player's index in the room and the
/// dice of the game, comma-separated.
/// </summary>
public class EndGameData
{
    public int PlayerIdx;
    public string Rolls;
}
