using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ru.galnenex.logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The board screen, root of the "Game" prefab, which also holds the game's panels. NardiMain sets
/// its mode before showing it. It shows the chips of the match (ChipView) and moves them as the
/// logic says, one step after another, reporting each arrival; it shows the dice and reports
/// them shown; and its 26 points (24 and 25 are the borne-off chips of White and Black) are
/// buttons whose labels show the chips, marked "pick" where a chip may be taken, "selected" and
/// "to" for the taken chip and where it may go. A click on a marked point is end_position_clicked,
/// on any other end_disable_position_clicked. The chips scale by ChipScaleDelta while flying.
/// </summary>
public class Game : AssignerBase
{
    /// <summary>
    /// Vertical distance per 0.001 of chip scale in flight.
    /// </summary>
    public static float ChipScaleDelta = 0.05f;

    public NativeButtonsBase btnBase;
    public bool IsHotseat;
    public string customBoard;

    public GameObject ChipPrefab;
    public List<Button> buttons = new List<Button>();
    public Text Dice;
    public Text Turn;
    public Text Pips;
    public GameUIComponent UI;
    public float DiceTime = 0.5f;

    private readonly List<ChipView> chips = new List<ChipView>();
    private readonly Dictionary<ChipView, Queue<Vector3>> steps = new Dictionary<ChipView, Queue<Vector3>>();
    private int[] pick = new int[0];
    private int[] moves = new int[0];
    private int[] pips = new int[2];

    void Awake()
    {
        GameMainLogic.Join(gameObject);
        foreach (Button point in buttons)
        {
            if (point.GetComponent<Text>() == null)
                point.gameObject.AddComponent<Text>();
        }
        Bind();
    }

    /// <summary>
    /// The app leaving the screen keeps the game in play (end_app_save).
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
            SendActiveLogic("end_app_save");
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Bind();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Chip views for the chips of the match now in Nardi.Instance, on their points.
    /// </summary>
    private void Bind()
    {
        foreach (ChipView view in chips)
            Destroy(view.gameObject);
        chips.Clear();
        steps.Clear();
        foreach (ChipModel model in Nardi.Instance.Chips)
        {
            ChipView view = Instantiate(ChipPrefab).GetComponent<ChipView>();
            view.transform.SetParent(transform, false);
            view.Init(model);
            view.OnMoved += (sender, e) => Arrived((ChipView)sender);
            chips.Add(view);
        }
        pick = new int[0];
        moves = new int[0];
        Place();
    }

    private void Place()
    {
        foreach (ChipView view in chips)
            view.transform.position = Where(view.Pos, view.CPos);
        Refresh();
    }

    /// <summary>
    /// Where a chip stands: points 0-11 along the bottom from right to left, 12-23 along the top
    /// from left to right, the borne-off chips at the right; higher in a stack is nearer the middle.
    /// </summary>
    private static Vector3 Where(int point, int height)
    {
        float x = point < 12 ? 11 - point : point < 24 ? point - 12 : 13;
        float y = point < 12 || point == 24 ? -5f + 0.3f * height : 5f - 0.3f * height;
        return new Vector3(x, y, 0f);
    }

    private void Arrived(ChipView view)
    {
        SendActiveLogic("end_chip_moved", new object[] { view.Player, false });
        Queue<Vector3> queue;
        if (steps.TryGetValue(view, out queue) && queue.Count > 0)
            Fly(view, queue.Dequeue());
        else
            steps.Remove(view);
        Refresh();
    }

    private void Fly(ChipView view, Vector3 target)
    {
        view.Move(target, Mathf.Abs(view.transform.position.x - target.x) < 0.01f, 0);
    }

    private void MoveChip(ChipModel model, int point, int height)
    {
        ChipView view = model.view;
        Vector3 target = Where(point, height);
        if (steps.ContainsKey(view))
            steps[view].Enqueue(target);
        else
        {
            steps[view] = new Queue<Vector3>();
            Fly(view, target);
        }
    }

    /// <summary>
    /// The points' labels: the chips on them (W for White, B for Black, with their number) and what
    /// a click on them does now.
    /// </summary>
    private void Refresh()
    {
        Unit[] units = Nardi.Instance.Board.units;
        // Against the computer the player's chips have the colour of the setting ("side" 1: Black).
        int white = IsHotseat ? 0 : PlayerPrefs.GetInt("side", 0);
        for (int i = 0; i < buttons.Count && i < 26; i++)
        {
            string label = i + ":";
            if (units[i].Count > 0)
                label += " " + (units[i].Player == white ? "W" : "B") + units[i].Count;
            if (pick.Contains(i))
                label += " pick";
            else if (moves.Length > 0 && moves[0] == i)
                label += " selected";
            else if (moves.Skip(1).Contains(i))
                label += " to";
            buttons[i].GetComponent<Text>().text = label;
        }
        Pips.text = string.Format("{0} {1}  {2} {3}", TextManager.GetString("White"), pips[white], TextManager.GetString("Black"), pips[1 - white]);
    }

    /// <summary>
    /// A point's button: a click where a chip may be taken or put is the logic's to play.
    /// </summary>
    public void OnBtnClick(string name)
    {
        int point = buttons.FindIndex(b => b.name == name);
        bool marked = pick.Contains(point) || moves.Contains(point);
        SendActiveLogic(marked ? "end_position_clicked" : "end_disable_position_clicked", new object[] { point });
    }

    private IEnumerator ShowDice(string text, string end)
    {
        Dice.text = text;
        yield return new WaitForSeconds(DiceTime);
        SendActiveLogic(end);
    }

    private TimerAlphaScript Timer(object isMy)
    {
        return (bool)isMy ? UI.MyTimer : UI.OppTimer;
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_dice_first_rolled":
                StartCoroutine(ShowDice(TextManager.GetString("First roll") + ": " + args.Args[0] + " - " + args.Args[1], "end_dice_first_rolled"));
                break;
            case "on_dice_rolled":
                Turn.text = TextManager.GetString((int)args.Args[2] == 0 ? "White" : "Black");
                StartCoroutine(ShowDice(TextManager.GetString("Dice") + ": " + args.Args[0] + " " + args.Args[1], "end_dice_rolled"));
                break;
            case "on_dice_restored":
                Turn.text = TextManager.GetString((int)args.Args[2] == 0 ? "White" : "Black");
                Dice.text = TextManager.GetString("Dice") + ": " + args.Args[0] + " " + args.Args[1];
                break;
            case "on_reset_dices":
                Dice.text = string.Empty;
                Turn.text = string.Empty;
                break;
            case "on_active_player":
                pick = (int[])args.Args[0];
                moves = new int[0];
                Refresh();
                break;
            case "on_active_moves":
                moves = (int[])args.Args[0];
                pick = new int[0];
                Refresh();
                break;
            case "on_mv_ch":
                MoveChip((ChipModel)args.Args[0], (int)args.Args[1], (int)args.Args[2]);
                break;
            case "on_restore_chips":
                Place();
                SendActiveLogic("end_chip_restored");
                break;
            case "on_set_pips":
                pips = (int[])((int[])args.Args[0]).Clone();
                Refresh();
                break;
            case "on_set_pl_pips":
                pips[(int)args.Args[0]] = (int)args.Args[1];
                Refresh();
                break;
            case "on_start_timer":
                Timer(args.Args[1]).StartAlphaTimer((float)args.Args[0]);
                break;
            case "on_pause_timer":
                Timer(args.Args[1]).PauseAlphaTimer((bool)args.Args[0]);
                break;
            case "on_update_timer":
                Timer(args.Args[1]).UpdatePassedTime((float)args.Args[0]);
                break;
        }
    }
}
