/*
 * Fills and shows the end-of-match screen from a GameResult that comes with the on_gameresult_show
 * event, then reacts to later events that offer a rematch, change the balance or hide the screen.
 * SetTexts runs before Show, so sound, borders, names and amounts are in place when the panel
 * appears. Balance and rank panels are filled only when my win amount is nonzero; otherwise their
 * labels are blanked, and InitText restores them on the next paid result. ResetRematch runs at
 * start-up and on every result.
 */
using System;
using UnityEngine;
using ru.galnenex.logic;
using ru.galnenex.settings;
using UnityEngine.UI;

public class UIGameResult : UIComponent
{
    public Text RematchBtnText;
    public Text MenuBtnText;
    public Text MeResultText;
    public Text OppResultText;
    public Text MyName;
    public Text OppName;
    public Image MyAva;
    public Image OppAva;
    public Image MyBorder;
    public Image OppBorder;
    public Sprite SilverBorder;
    public Sprite GoldBorder;
    public GameObject MenuBtn;
    public GameObject RematchBtn;
    public Text MyWinAmount;
    public Text MyBalanceText, MyBalanceAmount;
    public Text MyRankText, MyRankCurrent, MyRankDelta;
    public Image MyRankArrow;
    public Text OppWinAmount;
    public Text OppBalanceText, OppBalanceAmount;
    public Text OppRankText, OppRankCurrent, OppRankDelta;
    public Image OppRankArrow;
    public Text MatchOverText;
    public GameObject VS, InvRematch;
    public Text invRematchText;

    public Sprite AIAvatar;

    public AudioClip WinAudio, LoseAudio;
    public AudioSource Audio;

    /// <summary>
    /// Tints that UpdateRank gives a rank delta and its arrow: up for a gain, down for a loss,
    /// neutral for no change.
    /// </summary>
    private Color up = new Color(143f/255f, 237f/255f, 67f/255f);
    private Color down = new Color(243f/255f, 70f/255f, 76f/255f);
    private Color neutral = new Color(187f/255f, 187f/255f, 196f/255f);

    public override void _Start()
    {
        ResetRematch();
        InitText();
        initedText = true;
        base._Start();
    }

    public override void Show()
    {
        // Avatars are read from StaticHelpers on every show, so a change made between matches
        // appears here.
        MyAva.sprite = StaticHelpers.MyAvatar;
        OppAva.sprite = StaticHelpers.OppAvatar;
        base.Show();
    }

    protected override void InitText()
    {
        // Called from _Start and again by SetTexts, because the zero-amount branch of SetTexts
        // blanks the balance and rank labels.
        RematchBtnText.text = TextManager.GetString("REMATCH");
        MenuBtnText.text = TextManager.GetString("MENU");
        MatchOverText.text = TextManager.GetString("MATCH OVER");
        MyBalanceText.text = TextManager.GetString("BALANCE");
        OppBalanceText.text = TextManager.GetString("BALANCE");
        MyRankText.text = TextManager.GetString("RANK");
        OppRankText.text = TextManager.GetString("RANK");
    }

    private void ResetRematch()
    {
        // Returns the screen to its no-invite state and re-enables both rank arrows, since
        // UpdateRank hides an arrow for a zero delta and the zero-amount branch of SetTexts hides
        // both.
        invRematchText.text = string.Empty;
        InvRematch.SetActive(false);
        VS.gameObject.SetActive(true);
        MyRankArrow.enabled = true;
        OppRankArrow.enabled = true;
    }
    
    /// <summary>
    /// Set in result screen the result of the match and the delta of the balance.
    /// </summary>
    /// <param name="args"> data setted from the gameResult via the event</param>
    private void SetTexts(params object[] args)
    {
        ResetRematch();
        // args[0] must be a GameResult; Result true gives the win sound, the gold border and
        // WINNER on my side, and ResultString goes to the other side.
        GameResult gameResult = args[0] as GameResult;
        Audio.clip = gameResult.Result ? WinAudio : LoseAudio;
        Audio.Play();
        MyBorder.sprite = gameResult.Result ? GoldBorder : SilverBorder;
        OppBorder.sprite = gameResult.Result ? SilverBorder : GoldBorder;
        MeResultText.text = gameResult.Result ? TextManager.GetString("WINNER") : gameResult.ResultString;
        OppResultText.text = gameResult.Result ? gameResult.ResultString : TextManager.GetString("WINNER");
        MyName.text = gameResult.MyName;
        OppName.text = gameResult.OppName;

        // Both balance amounts are shown only when my win amount is nonzero; the opponent's
        // visibility follows mine.
        MyBalanceAmount.enabled = Math.Abs(gameResult.MyWinAmount) > 0;
        OppBalanceAmount.enabled = MyBalanceAmount.enabled;
        if (gameResult.MyWinAmount != 0)
        {
            // Restores the balance and rank labels that an earlier zero-amount result emptied in
            // the else branch.
            InitText();
            // A positive amount gets its sign from the outcome, not from its value: MyWinAmount 50
            // shows "+50" after a win and "-50" after a loss, while OppWinAmount 50 gets the
            // opposite sign; amounts not above zero print as ToString gives them.
            MyWinAmount.text = gameResult.MyWinAmount > 0
                ? (gameResult.Result ? "+" : "-") + gameResult.MyWinAmount
                : gameResult.MyWinAmount.ToString();
            OppWinAmount.text = gameResult.OppWinAmount > 0
                ? (gameResult.Result ? "-" : "+") + gameResult.OppWinAmount
                : gameResult.OppWinAmount.ToString();
            UpdateBalance(gameResult.MyBalance, gameResult.OppBalance);
            // Each array is {current rank, rank delta} for one player, read by index in
            // UpdateRank.
            UpdateRank(new int[] { gameResult.MyRank, gameResult.MyRankDelta },
                       new int[] { gameResult.OppRank, gameResult.OppRankDelta });
        }
        else
        {
            // With no money at stake, every balance and rank text is emptied and both arrows
            // hidden until ResetRematch enables them again.
            MyBalanceText.text = string.Empty;
            OppBalanceText.text = string.Empty;
            MyRankText.text = string.Empty;
            OppRankText.text = string.Empty;
            MyWinAmount.text = string.Empty;
            OppWinAmount.text = string.Empty;
            MyRankCurrent.text = string.Empty;
            MyRankDelta.text = string.Empty;
            OppRankCurrent.text = string.Empty;
            OppRankDelta.text = string.Empty;
            MyBalanceAmount.text = string.Empty;
            OppBalanceAmount.text = string.Empty;
            MyRankArrow.enabled = false;
            OppRankArrow.enabled = false;
        }
    }

    /// <summary>
    /// Rematch invited from opponent
    /// </summary>
    private void SetRematchInvite()
    {
        // Shows the invite panel in place of the VS marker; ResetRematch reverts this on the next
        // result.
        InvRematch.SetActive(true);
        invRematchText.text = TextManager.GetString("OFFERED REMATCH");
        VS.gameObject.SetActive(false);
    }

    private void UpdateBalance(params object[] args)
    {
        // Receives both balances from SetTexts, or only mine from on_balance_changed, in which
        // case the opponent's amount keeps its text.
        MyBalanceAmount.text = args[0].ToString();
        if (args.Length > 1)
            OppBalanceAmount.text = args[1].ToString();
    }
    private void UpdateRank(params object[] args)
    {
        // args[0] and args[1] must be int arrays of {rank, delta} for me and for the opponent.
        int[] mydata = (int[])args[0], opponentdata = (int[])args[1];

        MyRankCurrent.text = mydata[0].ToString();
        // The delta is shown without a sign; colour and arrow carry the direction. A delta of -3
        // shows "3" in the down tint with the arrow at zero rotation, +3 shows "3" in the up tint
        // with the arrow turned 180 degrees about X, and 0 shows "0" in neutral with the arrow
        // hidden.
        MyRankDelta.text = Math.Abs(mydata[1]).ToString();
        Color color;
        if (mydata[1] > 0)
        {
            color = up;
            MyRankArrow.rectTransform.rotation = Quaternion.Euler(180, 0, 0);
        }
        else if (mydata[1] < 0)
        {
            color = down;
            MyRankArrow.rectTransform.rotation = Quaternion.Euler(0, 0, 0);
        }
        else
        {
            color = neutral;
            MyRankArrow.enabled = false;
        }

        MyRankDelta.color = color;
        MyRankArrow.color = color;

        OppRankCurrent.text = opponentdata[0].ToString();
        OppRankDelta.text = Math.Abs(opponentdata[1]).ToString();
        if (opponentdata[1] > 0)
        {
            color = up;
            OppRankArrow.rectTransform.rotation = Quaternion.Euler(180, 0, 0);
        }
        else if (opponentdata[1] < 0)
        {
            color = down;
            OppRankArrow.rectTransform.rotation = Quaternion.Euler(0, 0, 0);
        }
        else
        {
            color = neutral;
            OppRankArrow.enabled = false;
        }

        OppRankDelta.color = color;
        OppRankArrow.color = color;
    }

    public override void EnableBtn(bool enable, string name)
    {
        // Names absent from buttonsDict are ignored; Rematch and MainMenu switch whole button
        // objects on or off, and any other listed name only toggles interactable.
        if (buttonsDict.ContainsKey(name))
        {
            //enable rematch/mainmenu btn
            if (name.Equals("Rematch"))
            {
                RematchBtn.SetActive(enable);
            }
            else if (name.Equals("MainMenu"))
            {
                MenuBtn.SetActive(enable);
            }
            else
                buttonsDict[name].interactable = enable;
        }
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_gameresult_show":
                // Only the first event argument is passed on, and SetTexts expects it to be the
                // GameResult.
                SetTexts(args.Args[0]);
                Show();
                break;
            case "on_gameresult_rematch_invite":
                SetRematchInvite();
                break;
            // Opening the opponent search also closes this screen.
            case "on_s4op_show":
            case "on_gameresult_hide":
                Hide();
                break;
            case "on_balance_changed":
                UpdateBalance(args.Args[0]);
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }
}
