/*
 * Opponent search and ready screen. Show sets the bet line and, while no opponent name is set,
 * starts the search animation and offers Back. Later events fill in the opponent's name and
 * avatar, which stops the animation, and mark each player ready. Reset clears the opponent, so the
 * next Show treats the search as new. A friend-invite mode shows the invite button with a shadow,
 * and Update counts down in the opponent's ready text every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ru.galnenex.logic;
using ru.galnenex.settings;
using UnityEngine.UI;

public class UISearchOpp : UIComponent
{
    public Button RdyBtn, BackBtn, InviteFriendBtn;
    public Image Shadow, Coin;
    public Image MyAva, OppAva;
    public Sprite[] searchingAnim;
    public Text MyName, OppName, BetText, RdyBtnText, BackBtnText;
    public GameObject MeRdy, OppRdy;
    public Text MeRdyText, OppRdyText;
    public SearchOppAnimator Anim;

    /// <summary>
    /// Set together with waitFriendTimer by StartWaitFriendTimer; the countdown runs only while
    /// this is set and the timer is above zero.
    /// </summary>
    private bool waitFriend;
    private float waitFriendTimer;

    public override void _Start()
    {
        MyName.text = StaticHelpers.MyName;
        MyAva.sprite = StaticHelpers.MyAvatar;
        Reset();
        base._Start();
    }

    public void Show(params object[] args)
    {
        // args[0] must be a boxed int bet, with -1 or lower hiding the bet text and coin; an
        // optional bool in args[1] marks the friend-invite mode.
        bool otherUi = false;
        if (args.Length > 1)
            otherUi = (bool)args[1];

        MyAva.sprite = StaticHelpers.MyAvatar;

        if ((int)args[0] > -1)
        {
            BetText.text = TextManager.GetString("Bet") + " " + args[0];
            Coin.enabled = true;
        }
        else
        {
            BetText.text = string.Empty;
            Coin.enabled = false;
        }

        // An empty opponent name means the search is still running; in invite mode the animation
        // is not started, and Back is offered either way.
        if (OppName.text.Length == 0)
        {
            if (!otherUi)
            {
                StartCoroutine("StartAnim", 25f);
                if(Anim != null)
                    Anim.Run();
            }
            BackBtn.gameObject.SetActive(true);
        }
        else
        {
            BackBtn.gameObject.SetActive(false);
        }
        RdyBtn.gameObject.SetActive(false);
        ShowAdd(otherUi);
        // This overload calls the parameterless base Show once the screen is set up.
        base.Show();
    }

    protected override void InitText()
    {
        RdyBtnText.text = TextManager.GetString("READY");
        BackBtnText.text = TextManager.GetString("BACK");
        MeRdyText.text = TextManager.GetString("READY");
        OppRdyText.text = TextManager.GetString("READY");
    }

    private void Reset()
    {
        OppName.text = string.Empty;
        // Clearing the name here is what makes the next Show start a new search.
        OppAva.sprite = StaticHelpers.DefaultAvatar;
        MeRdy.gameObject.SetActive(false);
        OppRdy.gameObject.SetActive(false);
        ShowAdd(false);
    }

    public void SetMyName(params object[] args)
    {
        MyName.text = args[0] as string;
    }

    public void SetBet(params object[] args)
    {
        BetText.text = TextManager.GetString("Bet") + " " + args[0];
        Coin.enabled = true;
    }

    public void SetOppName(params object[] args)
    {
        // Stopped by name, which matches the name StartAnim was started with in Show.
        StopCoroutine("StartAnim");
        if(Anim != null)
            Anim.Stop();
        OppName.text = args[0] as string;
        // The avatar stays at the default until on_set_avatar supplies one.
        OppAva.sprite = StaticHelpers.DefaultAvatar;
    }

    public void SetPlayersRdy(params object[] args)
    {
        MeRdy.gameObject.SetActive((bool)args[0]);
        OppRdy.gameObject.SetActive((bool)args[1]);
        if ((bool)args[1])
            OppRdyText.text = TextManager.GetString("READY");
        if ((bool)args[0])
            BackBtn.gameObject.SetActive(false);
    }

    public void SetOppAvatar(params object[] args)
    {
        OppAva.sprite = args[0] as Sprite;
    }

    protected IEnumerator StartAnim(float fps)
    {
        // Steps an index through searchingAnim at fps steps per second and wraps back to zero, so
        // with a nonempty array it runs until SetOppName stops it; an empty array ends it at once.
        for (int i = 0; i < searchingAnim.Length; i++)
        {
            yield return new WaitForSeconds(1f / fps);
            
            if (i == searchingAnim.Length - 1)
                i = -1;
        }
    }

    private void PlayOppFound()
    {
        if (GetComponent<AudioSource>() != null)
            GetComponent<AudioSource>().Play();
    }

    private void ShowAdd(bool status)
    {
        InviteFriendBtn.gameObject.SetActive(status);
        Shadow.enabled = status;
    }

    private void Update()
    {
        if (waitFriend && waitFriendTimer > 0)
        {
            waitFriendTimer -= Time.deltaTime;
            if (waitFriendTimer <= 0)
            {
                waitFriendTimer = 0;
                waitFriend = false;
            }
            // Shown as minutes and two-digit seconds: 75.4 seconds shows "1:15"; at zero the timer
            // is clamped, shows "0:00" and the countdown stops.
            OppRdyText.text = string.Format("{0}:{1}", (int)(waitFriendTimer / 60), ((int)(waitFriendTimer % 60)).ToString("D2"));
        }
    }

    private void StartWaitFriendTimer(bool status, float time)
    {
        OppRdy.gameObject.SetActive(status);
        waitFriend = status;
        waitFriendTimer = time;
    }

    public override void EnableSelect(bool enabled, string[] names)
    {
        foreach (var name in names)
        {
            // "Rdy" is handled here: showing Ready hides Back and hiding Ready shows Back; other
            // names go to EnableBtn.
            if (!name.Equals("Rdy"))
                EnableBtn(enabled, name);
            else
            {
                RdyBtn.gameObject.SetActive(enabled);
                BackBtn.gameObject.SetActive(!enabled);
            }
        }
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_s4op_show":
                Show(args.Args);
                break;
            case "on_message_show":
            case "on_s4op_hide":
                Hide();
                if(Anim != null)
                    Anim.Stop();
                break;
            case "on_reset_s4op":
                Reset();
                break;
            case "on_set_myname":
                SetMyName(args.Args[0]);
                break;
            case "on_set_name":
                SetOppName(args.Args[0]);
                break;
            case "on_set_bet":
                SetBet(args.Args[0]);
                break;
            case "on_set_avatar":
                SetOppAvatar(args.Args[0]);
                break;
            case "on_set_players_rdy":
                SetPlayersRdy(args.Args);
                break;
            case "on_opp_found_sound":
                PlayOppFound();
                break;
            case "on_show_add_friend":
                ShowAdd(true);
                break;
            case "on_hide_add_friend":
                ShowAdd(false);
                break;
            case "on_timer_add_friend":
                // The argument must be a boxed int, passed on as the number of seconds.
                StartWaitFriendTimer(true, (int)args.Args[0]);
                break;
            case "on_timer_stop_friend":
                StartWaitFriendTimer(false, 0);
                break;
            case "on_block_search_back":
                BackBtn.gameObject.SetActive(false);
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }
}
