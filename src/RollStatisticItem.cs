/*
 * Fills one row of a roll statistics list with a zero-padded row number and one text per roll
 * slot.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class RollStatisticItem : MonoBehaviour
{
    public Text Row;
    public Text[] Rolls;

    void Start()
    {

    }

    
    void Update()
    {

    }


    public void SetStatistic(int row, string[] rolls)
    {
        if (rolls.Length != Rolls.Length)
            throw new ArgumentException("Wrong number of rolls");

        // D3 pads to three digits, so row 7 shows "007:" while row 1234 shows "1234:".
        Row.text = row.ToString("D3") + ":";

        for (int i = 0; i < rolls.Length; i++)
        {
            Rolls[i].text = rolls[i];
        }
    }


}
