/*
 * A node of a move tree: the move and position it stands for, a float score, and child nodes held
 * in lists keyed by integer in Tree.
 */
using System;
using System.Collections.Generic;

public class MovesTree
{   
    public Dictionary<int, List<MovesTree>> Tree;
    public int CurrMove;
    public int CurPos;
    public float Score;
    public MovesTree()
    {
        Score = 0;
        Tree = new Dictionary<int, List<MovesTree>>();
    }

    public MovesTree(Dictionary<int, List<MovesTree>> Tree, int CurrMove, int CurPos, float Score)
    {
        // Keeps the caller's dictionary itself, not a copy of it.
        this.Tree = Tree;
        this.CurrMove = CurrMove;
        this.CurPos = CurPos;
        this.Score = Score;
    }

    public override string ToString()
    {
        return string.Format("[MovesTree] Tree.Count = {0}; CurrMove = {1}, CurPos = {2}, Score = {3}", Tree.Count, CurrMove, CurPos, Score);
    }
}
