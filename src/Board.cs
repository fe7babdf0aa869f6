/*
 * Models a 26-point board as an array of Unit stacks. It seeds two 15-chip sides, registering each
 * chip by name, and renders the board as a JSON fragment. The constructor makes empty points with
 * owner -1 before Init places player 0 on point 0 and player 1 on point 12. When the test flag is
 * set, Test then replaces that layout from the test tables.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class Board : IEquatable<Board> {
	/// <summary>
	/// This is static and shared by every Board. Add throws on a name that is already present, so a
	/// second Init needs the dictionary emptied first.
	/// </summary>
	public static Dictionary<string, ChipModel> chips = new Dictionary<string, ChipModel>();
    [JsonProperty]
    public Unit[] units
    {
        get;set;
    }
    public Board ()
	{
	}
    public Board(ChipModel[] chips)
    {

        units
				= new Unit[26];
        for (int i = 0; i < units
            .Length; i++)
        {
            units[i] = new Unit();
            units[i].Player = -1;
        }
        Init(chips);
    }
    /// <summary>
    /// Needs at least 30 chips. The black names run from Black 16 to Black 30.
    /// </summary>
    public virtual void Init(ChipModel[] chips)
    {
        int n = 0;//WHITE
        int m = 1;//BLACK
        for (int i = 0; i < 15; i++)
        {
            chips[i].Pos = 0;
            chips[i].Player = n;
            chips[i].Name = "White " + (i + 1);
            units[0].Push(chips[i]);
            // CPos is the chip's height from the bottom: the first chip gets 0 and the fifteenth
            // gets 14.
            chips[i].CPos = units[0].Count - 1;
            Board.chips.Add(chips[i].Name, chips[i]);
            chips[i + 15].Pos = 12;
            chips[i + 15].Player = m;
            chips[i + 15].Name = "Black " + (i + 16);
            units[12].Push(chips[i + 15]);
            chips[i + 15].CPos = units[12].Count - 1;
            Board.chips.Add(chips[i + 15].Name, chips[i + 15]);
        }
        if (TESTNardi.IsTEST)
        {
            Test(chips);
        }
    }
    public void Test(ChipModel[] chips)
    {

        for (int i = 0; i < units.Length; i++)
        {
            units[i].Clear();
            units[i].Player = TESTNardi.UnitPlayer[i];
        }
        for (int i = 0; i < chips.Length; i++)
        {
            chips[i].Pos = TESTNardi.ChipPos[i];
            // The owner comes from the point's test owner, not from a per-chip entry.
            chips[i].Player = units[TESTNardi.ChipPos[i]].Player;
            chips[i].CPos = TESTNardi.ChipVertPos[i];
            units[TESTNardi.ChipPos[i]].Push(chips[i]);
        }
    }
    private string GetUnits(Unit[] units)
    {
        string[] str = new string[units.Length];
        for (int i = 0; i < units.Length; i++)
        {
            // Each point becomes an object keyed by its index, for example {"3":{...}}.
            str[i] = "{\"" + i + "\""+ ":" + units[i].ToString() + "}";
        }
        return string.Join(",", str);

    }
    public override string ToString()
    {
        // Returns a named member without enclosing braces, so it can be embedded in a larger
        // object.
        return string.Format("\"board\":[{0}]", GetUnits(units));
    }
    public override bool Equals(object obj)
    {
        return Equals(obj as Board);
    }
    public bool Equals(Board other)
    {
        if (other == null)
        {
            return false;
        }
        // Unit.Equals compares only owner and count, so boards holding different chips can still
        // be equal.
        return units.SequenceEqual(other.units);
    }
    public override int GetHashCode()
    {
        int hash = 17;
        foreach (Unit unit in units)
        {
            hash = hash * 31 + unit.GetHashCode();
        }
        return hash;
    }

    public string ToDebugString()
    {
        return string.Format("\"board\":[{0}]", GetDebugUnits(units));

    }
    private string GetDebugUnits(Unit[] units)
    {
        string[] debugStr = new string[units.Length];
        for (int i = 0; i < units.Length; i++)
        {
            debugStr[i] = "{\"" + i + "\"" + ":" + string.Format("{{\"Top.Count\":{0},\"player\":{1}}}", units[i].Count, units[i].Player) + "}";
        }
        return string.Join(",", debugStr);
    }
}
