/*
 * Roll history viewer for two players. PopulateStatistic splits each player's list of roll strings
 * into rows of five, builds one item per row of the longer list, and shows the local player's
 * rows. TargetSwitch then flips between the two views and picks the matching hash, and OnCopyRolls
 * asks the logic to copy the rolls of whichever view was chosen last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ru.galnenex.logic;
using ru.galnenex.settings;

public class UIRollStatistic : UIComponent
{
    public Transform ScrollContent;
    public Text Me;
    public Text Opp;
    public Text Hash;
    public Text CopyBtnText;
    
    private string[] hash;
    private bool myStat = true;
    private List<StatisticRow[]> rows;
    private List<RollStatisticItem> items;
    private int myIdx;   // me in rows

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_populate_roll_statistic":
                PopulateStatistic(args.Args);
                break;
            case "on_roll_statistic_show":
                Show();
                break;
            case "on_roll_statistic_hide":
                Hide();
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }

    private void PopulateStatistic(object[] args)
    {
        CopyBtnText.text = TextManager.GetString("Copy");
        // Expected arguments: [0] a List of string arrays, one per player, [1] the local player's
        // index, [2] and [3] the two names, [4] and [5] the hashes for my view and the opponent's.
        Me.text = args[2] as string;
        Opp.text = args[3] as string;
        hash = new string[] {args[4] as string, args[5] as string};
        Hash.text = hash[0];
        rows = new List<StatisticRow[]>(80);
        myIdx = (int)args[1];

        List<string[]> source = args[0] as List<string[]>;
        for (int i = 0; i < source.Count; i++)
        {
            List<StatisticRow> r = new List<StatisticRow>();
            // Chunks of five: with 12 rolls, rows start at 0, 5 and 10, and the last one holds two
            // rolls with three null slots, after which j reaches 12 and the loop ends.
            int rI = 5;
            for (int j = 0; j < source[i].Length; j += rI)
            {
                if ((source[i].Length - j) < rI)
                    rI = source[i].Length - j;

                var rolls = new string[5];
                for(int k = 0; k < rI; k++)
                    rolls[k] = source[i][j + k];

                r.Add(new StatisticRow(j, rolls));
            }

            rows.Add(r.ToArray());
        }

        // The rows of an earlier populate are replaced, not added to.
        if (items != null)
            foreach (var v in items)
                Destroy(v.gameObject);
        // Items are created for the longer of the two players' rows and shared by both, so
        // SwitchStatistic writes rows[ri] into that same list and hides the items left over.
        items = new List<RollStatisticItem>(rows[myIdx].Length);
        // Both rows[0] and rows[1] are read here, so at least two players are required.
        for (int i = 0; i < Mathf.Max(rows[0].Length, rows[1].Length); i++)
        {
            GameObject g =
                (GameObject)
                    Instantiate(Resources.Load("RollStatisticItem"));
            g.transform.SetParent(ScrollContent, false);
            RollStatisticItem item = g.GetComponent<RollStatisticItem>();
            items.Add(item);
        }
        SwitchStatistic(0);
    }

    private void SwitchStatistic(int p)
    {
        int ri;
        // p is relative to the local player: with myIdx 1, p 0 shows rows[1] and p 1 shows
        // rows[0]; with myIdx 0 it maps straight through.
        if (myIdx == 0)
            ri = p;
        else
            ri = myIdx - p;

        for (int i = 0; i < items.Count; i++)
        {
            items[i].gameObject.SetActive(i < rows[ri].Length);
            if (i < rows[ri].Length)
                items[i].SetStatistic(rows[ri][i].Row, rows[ri][i].Rolls);
        }

        // hash is indexed by p, not by the row index, so hash[0] goes with my view.
        Hash.text = hash[p];
    }

    public void TargetSwitch(float v)
    {
        // The value is truncated to int: 0 selects my view and 1 the opponent's; myStat keeps the
        // choice for OnCopyRolls.
        myStat = 0 == (int)v;
        SwitchStatistic((int)v);
    }

    public void OnCopyRolls()
    {
        if (myStat)
        {
            SendActiveLogic("btn_CopyMe");
        }
        else
        {
            SendActiveLogic("btn_CopyOpp");
        }
    }

    private void OnDestroy()
    {
        if (items != null)
        {
            foreach (var v in items)
            {
                Destroy(v.gameObject);
            }
            items.Clear();
        }
        if (rows != null)
        {
            rows.Clear();
        }
    }

    private class StatisticRow
    {
        /// <summary>
        /// Index of the chunk's first roll in the player's list, such as 0, 5 or 10.
        /// </summary>
        public int Row;
        public string[] Rolls;

        public StatisticRow(int r, string[] rs)
        {
            Row = r;
            Rolls = rs;
        }
    }
}
