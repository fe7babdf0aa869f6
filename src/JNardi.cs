/*
 * Plain data holders with settable properties for a narde game state: the player and turn,
 * doubling counters, dice, a move stack and a board made of JUnit lists of chips.
 */
using System.Collections.Generic;

public class JNardi
{
    public int Player { get; set; }

    public bool IsMyTurn { get; set; }

    public int DoubleCntr { get; set; }

    public bool IsDouble { get; set; }

    public bool IsHotseat { get; set; }

    public int UndoCtr { get; set; }

    public bool IsDoubleCubeMine { get; set; }

    public List<Move> MovesStack { get; set; }

    public JBoard Board { get; set; }

    public int DoubleDice { get; set; }

    public List<int> Dices { get; set; }

	public int TakenFromHead{get;set;}

    public int DoubleMulti { get; set; }

    public bool FirstRoll { get; set; }
}
public class JBoard
{
    public JUnit[] units { get; set; }
}
public class JUnit : List<ChipModel>
{
}
