using ru.galnenex.logic;
using UnityEngine.UI;

/// <summary>
/// The dice statistics: how often each pair of dice came (first die by row, second by column),
/// as counts or as shares of all the rolls shown. The logic picks whose rolls (Player, AI); the
/// Numbers and Percent buttons switch the form here.
/// </summary>
public class DiceStatisticView : UIComponent
{
    public Text Title;
    public Text Table;
    public Text Rolls;

    private int[][] disp;

    protected override void InitText()
    {
        Title.text = TextManager.GetString("DICE STATISTICS");
    }

    public override void OnBtnClick(string name)
    {
        if (name == "Numbers" || name == "Percent")
        {
            Dice.IsPercent = name == "Percent";
            Draw();
        }
        base.OnBtnClick(name);
    }

    private void Draw()
    {
        if (disp == null)
            return;
        int total = 0;
        foreach (int[] row in disp)
            foreach (int n in row)
                total += n;
        string[] lines = new string[disp.Length];
        for (int i = 0; i < disp.Length; i++)
        {
            string[] cells = new string[disp[i].Length];
            for (int j = 0; j < cells.Length; j++)
                cells[j] = Dice.IsPercent ? (total == 0 ? 0f : 100f * disp[i][j] / total).ToString("0.0") + "%" : disp[i][j].ToString();
            lines[i] = (i + 1) + ": " + string.Join(" ", cells);
        }
        Table.text = string.Join("\n", lines);
        Rolls.text = TextManager.GetString("Rolls") + ": " + total;
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_disp_show_player":
                Show();
                disp = (int[][])args.Args[0];
                Draw();
                break;
            case "on_disp_hide":
                Hide();
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }
}
