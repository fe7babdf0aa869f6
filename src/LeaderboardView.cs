/*
 * Drives the leaderboard screen by reacting to named global events: it shows or hides itself,
 * fills and toggles the records list (AllRecords) and the winners list (AllWinner), and highlights
 * one of five tab labels. _Start must run before any on_set_state event, because it builds the
 * label array that SetState indexes. Showing and hiding also flip the shared static
 * UIBonusComponent.ToShow flag, so bonus display is held back while the leaderboard is open.
 */
using ru.galnenex.logic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardView : UIComponent
{
    public Text WeekText,
        MonthText,
        GeneralText,
        FriendsText,
        TournamentText,
        TopTitleText;

    public AllWinnerRecordsView AllWinner;
    public AllRecordsView AllRecords;
    public GameObject[] GlowBtns;
    /// <summary>
    /// Tab labels by index: 0 week, 1 month, 2 lifetime, 3 friends, 4 tournaments; GlowBtns must
    /// line up with these same indices.
    /// </summary>
    private Text[] texts;

    /// <summary>
    /// Set true only by HideMenuComplete and cleared by Show; its value is passed to the child
    /// lists' Hide calls.
    /// </summary>
    private bool complexHide;
    
    public override void _Awake()
    {
        base._Awake();
    }

    public override void _Start()
    {
        texts = new[]
        {
            WeekText,
            MonthText,
            GeneralText,
            FriendsText,
            TournamentText
        };
        foreach (var btn in buttons)
        {
            StaticHelpers.AddListenerToButton(btn, OnBtnClick);
        }

        // A false state from the winners list hides the whole leaderboard; a true state changes
        // nothing.
        AllWinner.OnMoved = (s) =>
        {
            if ((bool) s)
            {
            }
            else
            {
                Hide();
            }
        };
        base._Start();
    }

    public override void Show()
    {
        UIBonusComponent.ToShow = false;
        complexHide = false;
        base.Show();
    }

    public override void Hide()
    {
        UIBonusComponent.ToShow = true;
        base.Hide();
    }

    /// <summary>
    /// Calls base.Hide directly rather than the override, so UIBonusComponent.ToShow keeps its
    /// value, then hides both child lists passing true; does nothing unless the view is shown.
    /// </summary>
    public void HideMenuComplete()
    {
        if (isShow)
        {
            base.Hide();
            complexHide = true;
            AllRecords.Hide(complexHide);
            AllWinner.Hide(complexHide);
        }
    }

    protected override void InitText()
    {
        WeekText.text = TextManager.GetString("WEEK");
        MonthText.text = TextManager.GetString("MONTH");
        GeneralText.text = TextManager.GetString("LIFETIME");
        FriendsText.text = TextManager.GetString("FRIENDS");
        TournamentText.text = TextManager.GetString("TOURNAMENTS");
        TopTitleText.text = TextManager.GetString("TOP PLAYERS");
    }

    /// <summary>
    /// Highlights tab ind and dims the rest; e.g. ind 2 gives GeneralText the highlight colour and
    /// turns on GlowBtns[2] only, while an ind outside 0 to 4 leaves every tab dimmed.
    /// </summary>
    private void SetState(int ind)
    {
        for (var i = 0; i < texts.Length; i++)
        {
            if (ind == i)
            {
                texts[i].color = new Color32(0xc8, 0xff, 0xff, 0xff);
                GlowBtns[i].SetActive(true);
            }
            else
            {
                texts[i].color = new Color32(0xb7, 0xb0, 0xf5, 0xff);
                GlowBtns[i].SetActive(false);
            }
        }
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_hide_menu_complete":
                HideMenuComplete();
                break;
            case "on_show_leaderboard":
                Show();
                break;
            case "on_close_menus":
                AllWinner.Hide(false);
                AllRecords.Hide(false);
                break;
            case "on_hide_leaderboard":
                Hide();
                break;
            case "on_records_init":
                AllRecords.Init(args.Args);
                break;
            case "on_records_show":
                AllRecords.Show(false);
                break;
            case "on_records_hide":
                AllRecords.Hide(false);
                break;

            case "on_winners_init":
                AllWinner.Init(args.Args);
                break;
            case "on_winners_show":
                AllWinner.Show(false);
                break;
            case "on_winners_hide":
                AllWinner.Hide(false);
                break;
            case "on_set_state":
                // Args[0] must be a boxed int, or the cast throws.
                SetState((int) args.Args[0]);
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }
}
