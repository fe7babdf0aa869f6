/*
 * Drives the in-game player panel: names, avatars, bank, both players' stat popups, the chat and
 * restart buttons and the doubling cube. Global events reach HandleOnGlobalEvent, which routes
 * each one to a setter. Opening a stat popup asks the logic for stats, limited to one request per
 * cooldown that Update counts down. IsOffline, set by "on_offline_ui_mode", chooses between the
 * chat button (online) and the restart button (offline). _Start must have found both buttons
 * before SetOfflineMode or ShowMenu use them.
 */
using UnityEngine;
using UnityEngine.UI;
using ru.galnenex.logic;
using System.Collections.Generic;

public class UIBotPanel : UIComponent
{
    public Text MyName;
    public Text OppName;

    public Image MyAva;
    public Image OppAva;
    
    public Image MyBorderMask;
    public Image OppBorderMask;

    public Image ChatBtn;
    public SpriteRenderer Bank;
    public Image ChatNewMsgSign;
    public bool IsOffline = true;

    public GameObject My;
    public GameObject Opp;

    public Text OppLVL;
    public Text OppLVLValue;

    public Text OppCredits;
    public Text OppCreditsValue;

    public Text OppLBPos;
    public Text OppLBPosValue;

    public Text OppWL;
    public Text OppWLValue;

    public Text OppSince;
    public Text OppSinceValue;

    public Text OppFullName;

    public GameObject OppStat;

    public Text MeLVL;
    public Text MeLVLValue;

    public Text MeCredits;
    public Text MeCreditsValue;

    public Text MeLBPos;
    public Text MeLBPosValue;

    public Text MeWL;
    public Text MeWLValue;

    public Text MeSince;
    public Text MeSinceValue;

    public Text MeFullName;

    public GameObject MeStat;

    public RectTransform Cube;
    public RectTransform DefaultCube;
    public RectTransform MeCube;
    public RectTransform OppCube;

    public Sprite[] Multi;
    public Image Multiplicator;

    public Button AddFriendBtn;
    public Text AddFriendBtnText;

    public Button IgnoreBtn;
    public Text IgnoreBtnText;

    public TextMesh BankText;
    public TextMesh BankAmount;

    public Sprite AIAvatar;

    public BadConnectionScript MeBadConnection;
    public BadConnectionScript OppBadConnection;

    float infoShowDelay = 0.3f;
    /// <summary>
    /// The seconds left in the current request cooldown; timeInterval is the value it restarts
    /// from.
    /// </summary>
    float sendStatInterval = 10f;
    readonly float timeInterval = 10f;

    bool isMenu;
    bool unrdMsg;
    /// <summary>
    /// ShowMenu reads each button's interactable state from here by button name, so a button
    /// without an entry throws KeyNotFoundException.
    /// </summary>
    Dictionary<string, bool> menuBtnsState = new Dictionary<string, bool>();
    Button restartBtn, chatBtn;

    public override void _Start()
    {
        // Names must match exactly; if no button matches, the field stays null and later uses of
        // it fail.
        foreach (var b in buttons)
        {
            if (b.name == "ChatBtn")
                chatBtn = b;
            if (b.name == "Restart")
                restartBtn = b;
        }
        // The first stat request after start may go out at once.
        canSendStat = true;
        MyName.text = StaticHelpers.MyName;
        base._Start();
    }

    void SetBankText(params object[] args)
    {
        if (BankAmount != null && BankText != null)
        {
            // args[0] is the label and args[1] the amount; a null argument throws here.
            BankText.text = args[0].ToString();
            BankAmount.text = args[1].ToString();
        }
    }

    /// <summary>
    /// Keeps the first word and the next character plus a dot: "John Smith" becomes "John S.". A
    /// name whose only space ends it ("John ") is kept as it is.
    /// </summary>
    string TruncateName(string name)
    {
        int i = name.IndexOf(' ');
        if (i > -1 && i + 1 < name.Length)
            return (name.Substring(0, i + 2) + ".");
        else
            return (name);
    }

    void SetMyName(params object[] args)
    {
        // A non-string argument becomes null and leaves the name blank.
        string name = args[0] as string;
        if (name != null && name.Length > 0)
        {
            MyName.text = TruncateName(name);
        }
        else
        {
            MyName.text = string.Empty;
        }
        // Setting my own name also resets the opponent's side to blank and default and hides the
        // unread sign, so this serves as the name area's reset for a new game.
        MyAva.sprite = StaticHelpers.MyAvatar;
        MeFullName.text = MyName.text;

        OppName.text = string.Empty;
        OppAva.sprite = StaticHelpers.DefaultAvatar;
        OppFullName.text = OppName.text;

        ChatNewMsgSign.gameObject.SetActive(false);
    }

    void SetOppName(params object[] args)
    {
        string name = args[0] as string;
        if (name != null && name.Length > 0)
        {
            OppName.text = TruncateName(name);
        }
        else
        {
            OppName.text = string.Empty;
        }
        // The avatar goes back to the default, so "on_set_avatar" has to come after "on_set_name"
        // or its sprite is lost.
        OppAva.sprite = StaticHelpers.DefaultAvatar;
        OppFullName.text = OppName.text;
    }


    void SetOppAvatar(params object[] args)
    {
        // A non-Sprite argument leaves the image empty.
        OppAva.sprite = args[0] as Sprite;
    }


    void SetOppBalance(params object[] args)
    {
        if (OppStat != null)
        {
            OppCreditsValue.text = args[0].ToString();
            // A pushed balance counts as fresh data and restarts the cooldown, so a popup opened
            // soon after sends no request.
            ResetInfoRequestTimer();
        }
    }

    /// <summary>
    /// Expects at least five values in order: level, credits, rank, won/lost and since.
    /// </summary>
    void SetOppStat(object[] args)
    {
        if (OppStat != null)
        {
            OppLVLValue.text = args[0].ToString();
            OppCreditsValue.text = args[1].ToString();
            OppLBPosValue.text = args[2].ToString();
            OppWLValue.text = args[3].ToString();
            OppSinceValue.text = args[4].ToString();
        }
    }



    /// <summary>
    /// Works only online and toggles the popup. When the cooldown blocks the request, the popup
    /// still opens with the values it last had.
    /// </summary>
    public void ShowOppInfo()
    {
        if (OppStat != null && !IsOffline)
        {
            if (!OppStat.activeSelf)
            {
                RequestStat();
                OppStat.SetActive(true);
                StaticHelpers.InfoOppPanelShown = true;
                SendActiveLogic("end_show_ingame_info", new object[] { true });
            }
            else
            {
                HideOppInfo(false);
            }
        }
    }

    /// <summary>
    /// react is true when the hide comes from a logic event, so the logic is not told of a change
    /// it caused itself.
    /// </summary>
    public void HideOppInfo(bool react = false)
    {
        if (OppStat != null && OppStat.activeSelf)
        {
            OppStat.SetActive(false);
            StaticHelpers.InfoOppPanelShown = false;
            // No notification also means StaticHelpers.InfoOppPanelShown is the only record of the
            // change.
            if (!react)
                SendActiveLogic("end_show_ingame_info", new object[] { false });
        }
    }

    void SetMyBalance(params object[] args)
    {
        if (MeStat != null)
        {
            MeCreditsValue.text = args[0].ToString();
            ResetInfoRequestTimer();
        }
    }

    void SetMyStat(object[] args)
    {
        if (MeStat != null)
        {
            MeLVLValue.text = args[0].ToString();
            MeCreditsValue.text = args[1].ToString();
            MeLBPosValue.text = args[2].ToString();
            MeWLValue.text = args[3].ToString();
            MeSinceValue.text = args[4].ToString();
        }
    }

    public void ShowMyInfo()
    {
        if (MeStat != null && !IsOffline)
        {
            if (!MeStat.activeSelf)
            {
                RequestStat();
                MeStat.SetActive(true);
                StaticHelpers.InfoMyPanelShown = true;
                SendActiveLogic("end_show_ingame_info", new object[] { true });
            }
            else
            {
                HideMyInfo();
            }
        }
    }

    /// <summary>
    /// Unlike HideOppInfo, this one always tells the logic.
    /// </summary>
    public void HideMyInfo()
    {
        if (MeStat != null && MeStat.activeSelf)
        {
            StaticHelpers.InfoMyPanelShown = false;
            MeStat.SetActive(false);
            SendActiveLogic("end_show_ingame_info", new object[] { false });
        }
    }

    protected override void InitText()
    {
        if (OppStat != null)
        {
            OppLVL.text = TextManager.GetString("LEVEL");
            OppCredits.text = TextManager.GetString("BALANCE");
            OppLBPos.text = TextManager.GetString("RANK");
            OppWL.text = TextManager.GetString("WON/LOST");
            OppSince.text = TextManager.GetString("PLAYS SINCE");
        }
        if (MeStat != null)
        {
            MeLVL.text = TextManager.GetString("LEVEL");
            MeCredits.text = TextManager.GetString("BALANCE");
            MeLBPos.text = TextManager.GetString("RANK");
            MeWL.text = TextManager.GetString("WON/LOST");
            MeSince.text = TextManager.GetString("PLAYS SINCE");
        }
        AddFriendBtnText.text = TextManager.GetString("TO FRIENDLIST");
        IgnoreBtnText.text = TextManager.GetString("TO BLACKLIST");
    }

    bool canSendStat;
    bool sendStatTimer;

    /// <summary>
    /// Blocks requests until Update has counted sendStatInterval down from timeInterval to zero.
    /// </summary>
    void ResetInfoRequestTimer()
    {
        canSendStat = false;
        sendStatInterval = timeInterval;
        sendStatTimer = true;
    }

    void RequestStat()
    {
        if (canSendStat)
        {
            ResetInfoRequestTimer();
            // The command goes straight to the event system rather than through SendActiveLogic.
            SendEventDirect(new LogicEventArgs("on_send_cmd_event", "55"));
        }
    }

    /// <summary>
    /// At 60 frames per second, the 10-second cooldown ends after about 600 frames.
    /// </summary>
    void Update()
    {
        if (sendStatTimer)
        {
            sendStatInterval -= Time.deltaTime;
            if (sendStatInterval <= 0)
            {
                sendStatTimer = false;
                canSendStat = true;
            }
        }
    }

    /// <summary>
    /// Both popups close whichever way pauseStatus goes, and the opponent's hide also notifies the
    /// logic.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        HideOppInfo(false);
        HideMyInfo();
    }


    void ShowMenu(bool status)
    {
        isMenu = status;

        // The loop first applies each button's stored state and visibility; the mode checks below
        // then override chat and restart.
        foreach (var button in buttons)
        {
            button.interactable = menuBtnsState[button.name];
            button.gameObject.SetActive(status);
        }

        if (IsOffline)
        {
            chatBtn.gameObject.SetActive(false);
            // Offline, the restart button is only usable while the menu is open.
            restartBtn.interactable = status;
        }

        if (!IsOffline)
        {
            // Online, the restart button is hidden even though the loop just showed it.
            restartBtn.gameObject.SetActive(false);
        }




    }

    void SetUnreadMessage(params object[] args)
    {
        // UIChat treats this same flag as marking the player's own message, so own messages never
        // light the sign. An incoming message while chat is open clears it.
        if (!StaticHelpers.ChatIsShow && !((bool)args[0]))
        {
            ChatNewMsgSign.gameObject.SetActive(true);
            unrdMsg = true;
        }
        else
        {
            SetReadMessage();
        }
    }

    void SetReadMessage()
    {
        ChatNewMsgSign.gameObject.SetActive(false);
        unrdMsg = false;
    }

    void SetOfflineMode(params object[] args)
    {
        // The panel is shown before the mode is applied.
        Show();
        IsOffline = (bool)args[0];
        if (IsOffline)
        {
            // The AI avatar is stored in StaticHelpers so that other views, such as the
            // double-offer dialog, show it too.
            StaticHelpers.OppAvatar = AIAvatar;
            OppAva.sprite = StaticHelpers.OppAvatar;
        }
        chatBtn.interactable = !IsOffline;
        restartBtn.interactable = IsOffline;
        chatBtn.gameObject.SetActive(!IsOffline);
        restartBtn.gameObject.SetActive(IsOffline);
        // The bank is hidden offline and shown online, but only when all three bank objects are
        // assigned.
        if (Bank != null && BankAmount != null && BankText != null)
        {
            Bank.GetComponent<Renderer>().enabled = !IsOffline;
            BankText.GetComponent<Renderer>().enabled = !IsOffline;
            BankAmount.GetComponent<Renderer>().enabled = !IsOffline;
        }
    }

    /// <summary>
    /// args[0] is the stake's multiplier; the cube shows the face of its power of two, so Multi[0]
    /// is the face of a cube not yet doubled and Multi[1] to Multi[6] are 2 to 64.
    /// </summary>
    void SetDoubleMulti(params object[] args)
    {
        // For example, 8 halves to 4, 2 and 1, giving face 3. A value of 6 also gives face 2, like
        // 4, and anything of 1 or less gives face 0.
        int face = 0;
        for (int multi = (int)args[0]; multi > 1; multi /= 2)
            face++;
        Multiplicator.sprite = Multi[face];
    }

    /// <summary>
    /// args[1] is true when the cube is now the player's; the cube moves to that side.
    /// </summary>
    void SetDoubleMultiWithPos(params object[] args)
    {
        // Only the multiplier is passed on, so the face is chosen the same way as with one
        // argument.
        SetDoubleMulti(args[0]);
        // Passing false keeps the cube's local layout under the new parent instead of preserving
        // its world position.
        Cube.SetParent((bool)args[1] ? MeCube : OppCube, false);
    }

    void SetBarChip(params object[] args)
    {

    }

    /// <summary>
    /// Runs on "on_create_game": re-enables the panel, clears the unread sign and hides both
    /// connection warnings.
    /// </summary>
    void Reset()
    {
        Enable(true);

        SetReadMessage();
        MeBadConnection.Hide();
        OppBadConnection.Hide();
    }

    protected override void HandleOnGlobalEvent(System.Object sender, LogicEventArgs args)
    {
        // Each case unpacks Args for its setter, and events not listed here go to the base class.
        switch (args.EventName)
        {
            case "on_new_message":
                // Args[1] is the same flag UIChat uses to tell the player's own messages from the
                // opponent's.
                SetUnreadMessage(args.Args[1]);
                break;
            case "on_chat_show":
                SetReadMessage();
                break;
            case "on_set_myname":
                SetMyName(args.Args[0]);
                break;
            case "on_set_name":
                SetOppName(args.Args[0]);
                break;
            case "on_set_avatar":
                SetOppAvatar(args.Args[0]);
                break;
            case "on_set_bank":
                SetBankText(args.Args[0], args.Args[1]);
                break;
            case "on_set_opp_stat":
                SetOppStat(args.Args);
                break;
            case "on_set_oppbalance":
                SetOppBalance(args.Args[0]);
                break;
            case "on_set_my_stat":
                SetMyStat(args.Args);
                break;
            case "on_set_mebalance":
                SetMyBalance(args.Args[0]);
                break;
            case "on_offline_ui_mode":
                SetOfflineMode(args.Args[0]);
                break;
            case "on_mv_ch":
                {
                    SetBarChip(args.Args);
                    break;
                }
            case "on_create_game":
                Reset();
                break;
            case "on_double_reset_multi":
                ResetDouble();
                break;
            case "on_info_panel_hide":
            // Both events come from the logic side, so the hide passes react as true and sends no
            // notification back.
            case "on_message_show_react":
                HideOppInfo(true);
                break;
            case "on_double_set_multi":
                {
                    // Two arguments also move the cube to one side and one argument only changes
                    // its face; any other count is ignored.
                    if (args.Args.Length == 2)
                        SetDoubleMultiWithPos(args.Args[0], args.Args[1]);
                    else if (args.Args.Length == 1)
                        SetDoubleMulti(args.Args[0]);
                    break;
                }
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }

    /// <summary>
    /// A multiplier of 1 shows face 0, and the cube goes back to its neutral parent.
    /// </summary>
    void ResetDouble()
    {
        SetDoubleMulti(1);
        Cube.SetParent(DefaultCube, false);
    }
}
