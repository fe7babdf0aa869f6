using System.Collections.Generic;
using moverules;

/// <summary>
/// The state of one match: the board, whose turn it is, the dice left to play, the doubling cube
/// and, in an online game, the room. Human is player 0 and Computer player 1.
/// </summary>
public interface INardiGame
{
    Board Board { get; }

    ChipModel[] Chips { get; }

    INardiMoveRules MoveRules { get; }

    int Player { get; set; }

    int Computer { get; }

    int Human { get; }

    /// <summary>
    /// The dice still to play: [d1, d2], or [d] on a double, whose steps DoubleCntr counts.
    /// </summary>
    List<int> Dices { get; }

    bool IsDouble { get; }

    int DoubleDice { get; }

    int DoubleCntr { get; set; }

    int TakenFromHead { get; set; }

    bool FirstRoll { get; set; }

    bool IsHotseat { get; set; }

    bool IsMyTurn { get; set; }

    int DoubleMulti { get; set; }

    bool IsDoubleCubeMine { get; set; }

    Stack<Move> MovesStack { get; }

    int UndoCtr { get; }

    ChipModel MovingChip { get; set; }

    List<int> PlMoves { get; }

    int MultiplayerID { get; set; }

    string RoomUUID { get; set; }

    /// <summary>
    /// The lobby table of the online game being played.
    /// </summary>
    IMoneyGame MoneyGame { get; set; }

    void Init();

    void SetDices(int d1, int d2);

    void UnselectChip();
}
