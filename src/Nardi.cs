using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using moverules;

/// <summary>
/// The one match of the program. Its JSON form is the one JNardi reads back: only the members
/// marked JsonProperty are written.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Nardi : INardiGame
{
    public static readonly INardiGame Instance = new Nardi();

    private Stack<Move> movesStack = new Stack<Move>();
    private List<int> dices = new List<int>();
    private ChipModel movingChip;

    [JsonProperty]
    public Board Board { get; private set; }

    public ChipModel[] Chips { get; private set; }

    public INardiMoveRules MoveRules { get; private set; }

    [JsonProperty]
    public int Player { get; set; }

    public int Computer { get { return 1; } }

    public int Human { get { return 0; } }

    [JsonProperty]
    public List<int> Dices { get { return dices; } }

    [JsonProperty]
    public bool IsDouble { get; private set; }

    [JsonProperty]
    public int DoubleDice { get; private set; }

    [JsonProperty]
    public int DoubleCntr { get; set; }

    [JsonProperty]
    public int TakenFromHead { get; set; }

    [JsonProperty]
    public bool FirstRoll { get; set; }

    [JsonProperty]
    public bool IsHotseat { get; set; }

    [JsonProperty]
    public bool IsMyTurn { get; set; }

    [JsonProperty]
    public int DoubleMulti { get; set; }

    [JsonProperty]
    public bool IsDoubleCubeMine { get; set; }

    [JsonProperty]
    public Stack<Move> MovesStack { get { return movesStack; } }

    [JsonProperty]
    public int UndoCtr { get { return movesStack.Count; } }

    public ChipModel MovingChip
    {
        get { return movingChip; }
        set { movingChip = value; }
    }

    public List<int> PlMoves { get; private set; }

    public int MultiplayerID { get; set; }

    public string RoomUUID { get; set; }

    public IMoneyGame MoneyGame { get; set; }

    private Nardi()
    {
        PlMoves = new List<int>();
        RoomUUID = string.Empty;
        Init();
    }

    /// <summary>
    /// A new match: 30 chips on the two heads, the long Nardi rules, no dice, the cube in the
    /// middle at 1, and the first roll still to come.
    /// </summary>
    public void Init()
    {
        Chips = new ChipModel[30];
        for (int i = 0; i < Chips.Length; i++)
        {
            Chips[i] = new ChipModel();
        }
        Board.chips.Clear();
        Board = new Board(Chips);
        MoveRules = new MoveRules(this);
        movesStack.Clear();
        dices.Clear();
        PlMoves.Clear();
        movingChip = null;
        Player = Human;
        IsDouble = false;
        DoubleDice = 0;
        DoubleCntr = 0;
        TakenFromHead = 0;
        FirstRoll = true;
        IsMyTurn = false;
        DoubleMulti = 1;
        IsDoubleCubeMine = true;
    }

    /// <summary>
    /// A new roll for the player to move: a double is played four times, and the head may be
    /// taken from again.
    /// </summary>
    public void SetDices(int d1, int d2)
    {
        dices.Clear();
        IsDouble = d1 == d2;
        DoubleDice = IsDouble ? d1 : 0;
        DoubleCntr = IsDouble ? 4 : 0;
        dices.Add(d1);
        if (!IsDouble)
        {
            dices.Add(d2);
        }
        TakenFromHead = 0;
    }

    public void UnselectChip()
    {
        if (movingChip != null)
        {
            movingChip.Select = false;
        }
        movingChip = null;
    }

    /// <summary>
    /// Puts a saved match back on this one's chips, found by name: the stacks and the moves are
    /// written top first, so they are pushed back from the end.
    /// </summary>
    public void RestoreFromJson(JNardi js)
    {
        Player = js.Player;
        IsMyTurn = js.IsMyTurn;
        IsDouble = js.IsDouble;
        DoubleDice = js.DoubleDice;
        DoubleCntr = js.DoubleCntr;
        IsHotseat = js.IsHotseat;
        IsDoubleCubeMine = js.IsDoubleCubeMine;
        TakenFromHead = js.TakenFromHead;
        DoubleMulti = js.DoubleMulti;
        FirstRoll = js.FirstRoll;
        dices.Clear();
        if (js.Dices != null)
        {
            dices.AddRange(js.Dices);
        }
        for (int i = 0; i < Board.units.Length; i++)
        {
            Board.units[i].Clear();
            if (js.Board == null || i >= js.Board.units.Length)
            {
                continue;
            }
            foreach (ChipModel saved in Enumerable.Reverse(js.Board.units[i]))
            {
                ChipModel chip = Board.chips[saved.Name];
                chip.Pos = i;
                chip.Player = saved.Player;
                Board.units[i].Push(chip);
                chip.CPos = Board.units[i].Count - 1;
            }
        }
        movesStack.Clear();
        if (js.MovesStack != null)
        {
            foreach (Move move in Enumerable.Reverse(js.MovesStack))
            {
                movesStack.Push(Restore(move));
            }
        }
        movingChip = null;
    }

    private Move Restore(Move saved)
    {
        if (saved == null)
        {
            return null;
        }
        ChipModel chip = saved.Chip == null ? null : Board.chips[saved.Chip.Name];
        return new Move(chip, saved.OldPos, saved.NewPos, Restore(saved.HitMove));
    }
}
