/// <summary>
/// A lobby table: a board to play on for a stake, or a tournament.
/// </summary>
public interface IMoneyGame
{
    int Id { get; }

    /// <summary>
    /// The board's (city's) name, also the name of its art.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// The place in the lobby list.
    /// </summary>
    int Index { get; set; }

    int Cost { get; set; }

    int CountPlayers { get; set; }

    /// <summary>
    /// A tournament's seats as "joined/size", or empty.
    /// </summary>
    string CountOfMaxPlayers { get; set; }

    /// <summary>
    /// The player level that opens the table.
    /// </summary>
    int Level { get; set; }

    bool IsTournament { get; set; }

    int Prize { get; set; }

    int TournamentSize { get; set; }

    /// <summary>
    /// Whether the player's level opens the table.
    /// </summary>
    bool ActiveGame { get; }

    MoneyGameCollection Collection { get; set; }
}
