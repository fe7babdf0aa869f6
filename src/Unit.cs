/*
 * Holds one point's chips as a stack and keeps Player in step with the owner. Push takes the
 * pushed chip's player, while Pop on the last chip and Clear both reset Player to -1. Equality and
 * hashing use only the owner and the chip count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Unit : Stack<ChipModel>, IEquatable<Unit>
{
	public int Player = -1;
	public Unit()
	{
	}
    public int Chips
    {
        get
        {
            return this.Count;
        }
    }
    public new ChipModel Pop()
    {
        var chip = base.Pop();
        if (Count == 0)
        {
            Player = -1;
        }
        return chip;
    }
    public new void Push(ChipModel c)
    {
        base.Push(c);
        Player = c.Player;
    }
    public override bool Equals(object obj)
    {
        return Equals(obj as Unit);
    }
    public new void Clear()
    {
        base.Clear();
        Player = -1;
    }
    public bool Equals(Unit other)
    {
        if (other == null)
        {
            return false;
        }
        return (Player == other.Player && Chips == other.Chips);
    }
    public override int GetHashCode()
    {
        // An empty point hashes to -1 * 31 + 0 = -31.
        return Player * 31 + Chips;
    }
    private string GetChips(ChipModel[] top)
    {
        string[] str = new string[top.Length];
        for (int i = 0; i < top.Length; i++)
        {
            str[i] = string.Format("{{\"name\":\"{0}\",\"pos\":{1},\"cpos\":{2}}}", top[i].Name, top[i].Pos, top[i].CPos);
        }
        return "["+ string.Join(",", str) + "]";
    }
    public override string ToString()
    {
        // Stack enumerates top first, so Reverse lists chips bottom first, matching their CPos
        // order.
        return string.Format("{{\"chips\":{0},\"player\":{1},\"top\":{2}}}",Chips,Player, GetChips(this.Reverse().ToArray()));
    }
}
