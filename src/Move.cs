/*
 * Holds one chip move from an old board position to a new one, optionally with the chip and a
 * linked hit move, and renders it two ways. ToString gives JSON of the four opted-in properties,
 * while ToNetString packs just the two positions into a fixed four-digit string. PosMoves keeps
 * two position pairs that start at -1, and a -1 there means the pair is unset.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Only members marked JsonProperty are serialized, so the backing fields are not written a second
/// time.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Move
{
    int oldPos;
    int newPos;
    ChipModel chip;
    Move hitMove;

    public Move(ChipModel chip, int oldPos, int newPos, Move hitMove = null)
    {
        Chip = chip;
        OldPos = oldPos;
        NewPos = newPos;
        HitMove = hitMove;
    }

    public Move(int oldPos, int newPos) : this(null, oldPos, newPos, null)
    {

    }

    public Move()
    {

    }

    [JsonProperty]
    public int OldPos
    {
        get
        {
            return oldPos;
        }

        set
        {
            oldPos = value;
        }
    }


    [JsonProperty]
    public int NewPos
    {
        get
        {
            return newPos;
        }

        set
        {
            newPos = value;
        }
    }

    [JsonProperty]
    public ChipModel Chip
    {
        get
        {
            return chip;
        }

        set
        {
            chip = value;
        }
    }

    [JsonProperty]
    public Move HitMove
    {
        get
        {
            return hitMove;
        }

        set
        {
            hitMove = value;
        }
    }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }

    /// <summary>
    /// Each position is zero-padded to two digits, e.g. 5 and 12 give "0512", which is why
    /// NewTurnParse can split a move list every four characters.
    /// </summary>
    public string ToNetString()
    {
        return OldPos.ToString("D2") + NewPos.ToString("D2");
    }
}

public class PosMoves 
{
    public int[] MinMax = new int[2] { -1, -1 };
    public int[] MaxMin = new int[2] { -1, -1 };

    /// <summary>
    /// Only the first entry of each pair is checked, so a pair counts as usable once its first slot
    /// is no longer -1.
    /// </summary>
    public bool CanMax {  get { return MaxMin[0] != -1; } }
    public bool CanMin { get { return MinMax[0] != -1; } }
    /// <summary>
    /// True when either pair has both slots set; a pair with only one -1 left does not count.
    /// </summary>
    public bool CanBoth { get { return !MaxMin.Contains(-1) || !MinMax.Contains(-1); } }


    public PosMoves()
    {
    }

    public override string ToString()
    {
        return string.Format("[PosMoves]: MaxMin:[{0}], MinMax:[{1}]", ru.galnenex.utils.U.ToString(MaxMin), ru.galnenex.utils.U.ToString(MinMax));
    }    
}
