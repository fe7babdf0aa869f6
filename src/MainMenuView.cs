/*
 * Drives the main menu: maps button clicks and global logic events to logic messages, and switches
 * between button groups (main, multiplayer, Bluetooth, online, options) with a staggered
 * animation. Setting CurrentState blocks input and plays the outgoing group's "Hide" clips one
 * button at a time from Update. After a half-second pause, EndOfAnim replays the same sequence
 * with "Show" clips for the new state's group in reverse order. Only when that finishes are clicks
 * unblocked and "end_transition_btns" sent. The options buttons toggle values kept in PlayerPrefs
 * and refresh their labels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuView : AssignerBase,IAssigner
{
    public GameObject[] mainMenuBtns;
    public GameObject[] twoPlayerBtns;
    public GameObject[] bluetoothBtns;
    public GameObject[] optionsBtns;
	public GameObject[] onlineBtns;


    public Text soundOptText;
    public Text rndOptText;
    public Text colorOptText;
    public Text helpOptText;

	public Canvas mainCanvas;
	public OnlineMsgView pvpmsg;

    /// <summary>
    /// lastState is the group being hidden, and currentState is the group that will be shown once
    /// the hide finishes.
    /// </summary>
    private MenuState currentState;
    private MenuState lastState;

    /// <summary>
    /// Suffix of the animation clip name, either "Hide" or "Show"; it also tells Update which half
    /// of a transition has just ended.
    /// </summary>
    private string typeAnim = string.Empty;
    /// <summary>
    /// Set once every button in the current sequence has been animated; Update then waits before
    /// moving on.
    /// </summary>
    private bool isHide = false;

    /// <summary>
    /// Position in tempMassBtns of the next button to animate; CheckEnd resets it to 0 at the end
    /// of each sequence.
    /// </summary>
    private int currBtnIndex = 0;

    private bool transition = false;
    /// <summary>
    /// Elapsed-time accumulator shared by the per-button step timer and the post-sequence pause; it
    /// is reset to 0 whenever either one fires.
    /// </summary>
    private float df = 0f;

    /// <summary>
    /// Buttons of the running sequence: in array order for a hide, reversed for a show.
    /// </summary>
    private GameObject[] tempMassBtns;

    /// <summary>
    /// Maps a button GameObject name to the slot number in its clip name; several names share a
    /// slot, so btnShop and btnOnePlayer both play "btnAnim0…".
    /// </summary>
    private Dictionary<string,int> dictBtnPos = new Dictionary<string, int>();

    /// <summary>
    /// While true, OnBtnClick ignores clicks, and "on_main_menu" and "on_show_pvp" do not change
    /// state.
    /// </summary>
    private bool blocked = false;

	/// <summary>
	/// Parent position saved at start so Show can put the menu back after Hide moved it away.
	/// </summary>
	private Vector3 startPosition;

    /// <summary>
    /// Assigning here starts a transition rather than just storing the value, so a new state should
    /// be set only when the menu really changes.
    /// </summary>
    private MenuState CurrentState
    {
        get { return currentState; }
        set
        {
            blocked = true;

            lastState = currentState;
            currentState = value;

            typeAnim = "Hide";
            // Entering records runs no animation and unblocks at once. Leaving records or other
            // also only unblocks, because FillBtns has no button group for them.
            if (currentState != MenuState.records)
                FillBtns(lastState);
            else
                blocked = false;
        }
    }

    /// <summary>
    /// Must run only once: Dictionary.Add throws ArgumentException on a key that is already
    /// present.
    /// </summary>
    public override void _Start()
    {
		startPosition = transform.parent.position;

        currentState = MenuState.main;
        blocked = false;

        // Every button passed to AnimBtn must have its GameObject name listed here, or the
        // dictionary lookup throws KeyNotFoundException.
        dictBtnPos.Add("btnShop", 0);
        dictBtnPos.Add("btnOnePlayer", 0);
        dictBtnPos.Add("btnTwoPlayer", 1);
        dictBtnPos.Add("btnSocial", 2);
        dictBtnPos.Add("btnRules", 3);
        dictBtnPos.Add("btnLeaders", 4);
		dictBtnPos.Add("btnOptions", 5);
		dictBtnPos.Add("btnExit", 5);

        dictBtnPos.Add("btnBack", 5);

        dictBtnPos.Add("btnHotSeatMode", 1);
		dictBtnPos.Add("btnOnLineMode",0);
        dictBtnPos.Add("btnBluetoothMode", 2);

        dictBtnPos.Add("btnBluetoothCreate", 0);
        dictBtnPos.Add("btnBluetoothJoin", 1);

        dictBtnPos.Add("btnSoundOpt", 0);
        dictBtnPos.Add("btnHelpOpt", 1);
        dictBtnPos.Add("btnRandomOrgOpt", 2);
        dictBtnPos.Add("btnColorOpt", 3);
        dictBtnPos.Add("btnAnalyticOpt", 4);
		dictBtnPos.Add("btnAccount", 5);

		dictBtnPos.Add("btnRandomGame", 0);
		dictBtnPos.Add("btnRatingGame", 1);


		SendActiveLogic("end_menu_created");

		// Gives the Buttons object's NativeButtonsBase a new empty button list.
		var btns = GameObject.Find("Buttons").GetComponent<NativeButtonsBase>();
		if (null != btns)
		{
			btns.buttons = new List<Native2dSimpleButton>();
		}

        InitTexts();
    }

    /// <summary>
    /// Routes global logic events to menu actions; the status events forward their arguments to the
    /// online message view.
    /// </summary>
    protected override void HandleOnGlobalEvent(object sender, ru.galnenex.logic.LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_main_menu":
                // Ignored during a transition, so a second request cannot restart the animation
                // sequence halfway through.
                if (!blocked)
                {
					mainCanvas.enabled = true;
                    if (currentState != MenuState.main)
                        CurrentState = MenuState.main;
                }
                break;

			case "on_set_online_status":
				SetOnlineStatus(args.Args);
				break;

			case "on_show_check_status":
				CheckOnlineStatus(args.Args);
				break;

			case "on_set_status_msg":
				SetStatusMessage(args.Args);
				break;

            case "on_show_pvp":
                if(!blocked)
                    CurrentState = MenuState.two_player;
				
				break;

			case "on_mainmenu_show":
				Show();
				break;
			case "on_mainmenu_hide":
				Hide();
				break;
        }
    }

	/// <summary>
	/// Moves the menu parent far up (y = 10000) and disables the canvas instead of deactivating the
	/// object, so it keeps running and receiving events.
	/// </summary>
	public void Hide()
	{
		transform.parent.position = new Vector3(transform.parent.position.x,10000f,transform.parent.position.z);
		mainCanvas.enabled = false;
	}

	/// <summary>
	/// Restores the saved position and announces "end_menu_created" again, as _Start does.
	/// </summary>
	public void Show()
	{
		transform.parent.position = startPosition;
		SendActiveLogic("end_menu_created");

		mainCanvas.enabled = true;
	}

    /// <summary>
    /// Needs at least 8 main, 4 multiplayer, 2 online, 2 Bluetooth and 6 options buttons, each with
    /// a child Text. Saved defaults are sound on (1), hints on (1), full move (0) and white side
    /// (0).
    /// </summary>
    private void InitTexts()
    {
        mainMenuBtns[0].GetComponentInChildren<Text>().text = TextManager.GetString("Single player");
        mainMenuBtns[1].GetComponentInChildren<Text>().text = TextManager.GetString("Multiplayer");
        mainMenuBtns[2].GetComponentInChildren<Text>().text = TextManager.GetString("Social");
        mainMenuBtns[3].GetComponentInChildren<Text>().text = TextManager.GetString("Rules");
        mainMenuBtns[4].GetComponentInChildren<Text>().text = TextManager.GetString("Top Scores");
        mainMenuBtns[5].GetComponentInChildren<Text>().text = TextManager.GetString("Settings");
		mainMenuBtns[6].GetComponentInChildren<Text>().text = TextManager.GetString("Shop");
		mainMenuBtns[7].GetComponentInChildren<Text>().text = TextManager.GetString("Exit");

		twoPlayerBtns[0].GetComponentInChildren<Text>().text = TextManager.GetString("Online");
        twoPlayerBtns[1].GetComponentInChildren<Text>().text = TextManager.GetString("Hot Seat");
        twoPlayerBtns[2].GetComponentInChildren<Text>().text = TextManager.GetString("Bluetooth");
        twoPlayerBtns[3].GetComponentInChildren<Text>().text = TextManager.GetString("Back");

		onlineBtns[0].GetComponentInChildren<Text>().text = TextManager.GetString("Random game");
		onlineBtns[1].GetComponentInChildren<Text>().text = TextManager.GetString("Raiting game");

        bluetoothBtns[0].GetComponentInChildren<Text>().text = TextManager.GetString("Create");
        bluetoothBtns[1].GetComponentInChildren<Text>().text = TextManager.GetString("Join");

        // Applies the saved sound setting to the global listener volume, as well as choosing the
        // label.
        AudioListener.volume = PlayerPrefs.GetInt("audio", 1);
        if (AudioListener.volume == 1f)
            soundOptText.text = TextManager.GetString("Sound On");
        else
            soundOptText.text = TextManager.GetString("Sound Off");

        if (PlayerPrefs.GetInt("help", 1) == 1)
            helpOptText.text = TextManager.GetString("Hints On");
        else
            helpOptText.text = TextManager.GetString("Hints Off");

        if (PlayerPrefs.GetInt("rnd", 0) == 1)
            rndOptText.text = TextManager.GetString("Fast move");
        else
            rndOptText.text = TextManager.GetString("Full move");

        if (PlayerPrefs.GetInt("side", 0) == 0)
            colorOptText.text = TextManager.GetString("White");
        else
            colorOptText.text = TextManager.GetString("Black");

		optionsBtns[4].GetComponentInChildren<Text>().text = TextManager.GetString("Analytics");
		optionsBtns[5].GetComponentInChildren<Text>().text = TextManager.GetString("Account");
    }

    /// <summary>
    /// Runs the transition sequence in two phases. First it animates one button each time more than
    /// 0.1 s has built up. Then it waits 0.5 s and either starts the show phase or ends the
    /// transition.
    /// </summary>
    private void Update()
    {
        if(transition)
        {
            df += Time.deltaTime;

            // Example: for the 8 main buttons this fires 8 times, so a hide lasts a little over
            // 0.8 s before the pause begins.
            if(df > 0.1f)
            {
                df = 0f;
                AnimBtn(tempMassBtns[currBtnIndex]);

                CheckEnd();
            }

        }

        if(isHide)
        {
            df += Time.deltaTime;

            if(df > 0.5f)
            {
                df = 0f;

                isHide = false;
                // After a hide, EndOfAnim starts the show of the new group. After a show, the
                // transition is complete, so input is released and the logic is told.
                if (typeAnim == "Hide")
                    EndOfAnim();
                else
                {
                    blocked = false;
                    SendActiveLogic("end_transition_btns", null);
                }
            }
        }

        if(Input.GetKeyDown(KeyCode.Escape) && !blocked)
        {        
        }
    }

    enum MenuState
    {
        main,
        two_player,
        options,
        bluetooth,
        records,
		online,
        other
    }

    /// <summary>
    /// Starts a hide or show sequence for the given state's group, choosing the direction from
    /// typeAnim.
    /// </summary>
    private void FillBtns(MenuState state)
    {
        switch(state)
        {
            case MenuState.main:
                if (typeAnim == "Hide")
                    StartHideBtns(mainMenuBtns);
                else
                    StartShowBtns(mainMenuBtns);
                break;

            case MenuState.two_player:
                if (typeAnim == "Hide")
                    StartHideBtns(twoPlayerBtns);
                else
                    StartShowBtns(twoPlayerBtns);
                break;

            case MenuState.bluetooth:
                if (typeAnim == "Hide")
                    StartHideBtns(bluetoothBtns);
                else
                    StartShowBtns(bluetoothBtns);
                break;

            case MenuState.options:
                if (typeAnim == "Hide")
                    StartHideBtns(optionsBtns);
                else
                    StartShowBtns(optionsBtns);
                break;

			case MenuState.online:
				if (typeAnim == "Hide")
					StartHideBtns(onlineBtns);
				else
					StartShowBtns(onlineBtns);
				break;

            case MenuState.records:
            case MenuState.other:
                blocked = false;
                break;
        }
    }

    /// <summary>
    /// Copies the group in its own order, so a hide starts from the first button.
    /// </summary>
    private void StartHideBtns(GameObject[] go)
    {
        tempMassBtns = new GameObject[go.Length];
        for (int i = 0; i < go.Length; i++)
        {
            tempMassBtns[i] = go[i];
        }

        AnimBtn(tempMassBtns[currBtnIndex]);

        transition = true;
    }

    /// <summary>
    /// Copies the group back to front, so the show plays in the opposite order to the hide.
    /// </summary>
    private void StartShowBtns(GameObject[] go)
    {
        tempMassBtns = new GameObject[go.Length];
        int j = 0;
        for (int i = go.Length-1; i >= 0; i--)
        {
            tempMassBtns[j] = go[i];
            j++;
        }

        AnimBtn(tempMassBtns[currBtnIndex]);

        transition = true;
    }

    /// <summary>
    /// Does nothing while blocked. State-changing cases assign CurrentState before sending their
    /// logic message, so input is already blocked when the logic reacts.
    /// </summary>
    public void OnBtnClick(string nameBtn)
    {
        if (blocked)
            return;

        switch (nameBtn)
        {
            case "Bg":
				SendActiveLogic("btn_MainLobbyBtn");
                break;
            case "btnShop":
                SendActiveLogic("btn_ShopBtn");
                break;
            case "btnOnePlayer":
                SendActiveLogic("btn_SingleGameBtn");
                break;
            case "btnTwoPlayer":
                CurrentState = MenuState.two_player;
                SendActiveLogic("btn_PvPBtn");
                break;
            case "btnSocial":
                break;
            case "btnRules":
				mainCanvas.enabled = false;
                SendActiveLogic("btn_RulesBtn");
                break;
            case "btnLeaders":
                CurrentState = MenuState.records;
                SendActiveLogic("btn_RecordsBtn");
                break;
            case "btnRatings":
				mainCanvas.enabled = false;
                SendActiveLogic("btn_LeaderboardBtn");
                break;
            case "btnOptions":
                CurrentState = MenuState.options;
                SendActiveLogic("btn_SettingsBtn");
                break;

            // What Back sends depends on the state at click time. From records it reuses the "Bg"
            // case, which sends "btn_MainLobbyBtn".
            case "btnBack":
				pvpmsg.HideMsg ();
                switch(CurrentState)
                {
                    case MenuState.main:
                        SendActiveLogic("btn_Menu");
                        break;
                    case MenuState.bluetooth:
					case MenuState.online:
                        SendActiveLogic("btn_MainLobbyBtn");
                        break;
                    case MenuState.records:                        
                        OnBtnClick("Bg");
                        break;
                    default:
                        SendActiveLogic("btn_MainLobbyBtn");
                        break;
                }

                break;
            case "btnHotSeatMode":
				pvpmsg.HideMsg ();
                CurrentState = MenuState.main;
                SendActiveLogic("btn_HotSeatBtn");
                break;
			case "btnOnLineMode":
				CurrentState = MenuState.main;
				SendActiveLogic("btn_OnlineBtn");
				break;
            case "btnBluetoothMode":
				pvpmsg.HideMsg ();
                CurrentState = MenuState.bluetooth;
                SendActiveLogic("btn_BTBtn");
                break;


            case "btnBluetoothCreate":
                SendActiveLogic("btn_BTCreate");
                break;
            case "btnBluetoothJoin":
                SendActiveLogic("btn_BTJoin");
                break;


            case "btnSoundOpt":
                VolumeSwitch();
                break;
            case "btnHelpOpt":
                HintsSwitch();
                break;
                
            case "btnRandomOrgOpt":
                RndSwitch();
                break;
            case "btnColorOpt":
                ColorSwitch();
                break;
            case "btnAnalyticOpt":
                CurrentState = MenuState.main;
                SendActiveLogic("btn_DiceStatBtn");
                break;

			case "btnAccount":
				SendActiveLogic("btn_AccountBtn");
				break;

            case "btnExit":
                // Stays set, so every later click and menu event is ignored after Exit.
                blocked = true;

                SendActiveLogic("btn_Exit");
                break;

			case "btnRandomGame":
				CurrentState = MenuState.main;
				SendActiveLogic("btn_OnlineBtn");
				break;
			case "btnRatingGame":
				CurrentState = MenuState.main;
				SendActiveLogic("btn_RatingGame");
				break;
        }
    }

    /// <summary>
    /// Plays the clip "btnAnim" + slot + typeAnim on the button's Animation component; for example,
    /// btnOptions while hiding plays "btnAnim5Hide".
    /// </summary>
    private void AnimBtn(GameObject go)
    {
        int index = dictBtnPos[go.name];
        go.GetComponent<Animation>().Play("btnAnim"+index.ToString()+typeAnim);
    }

    /// <summary>
    /// Ends the step phase once every button has been animated and hands over to the pause phase in
    /// Update.
    /// </summary>
    private void CheckEnd()
    {
        currBtnIndex++;

        if(currBtnIndex >= tempMassBtns.Length)
        {
            transition = false;
            currBtnIndex = 0;
            isHide = true;
        }
    }

    /// <summary>
    /// Switches to the show phase and animates the group of the state set in CurrentState.
    /// </summary>
    private void EndOfAnim()
    {
        typeAnim = "Show";
        FillBtns(currentState);
    }

    #region options

    /// <summary>
    /// Any saved value other than 1 turns the sound on. The new value is saved immediately, so it
    /// persists across sessions.
    /// </summary>
    private void VolumeSwitch()
    {
        float temp = PlayerPrefs.GetInt("audio", 1);
        AudioListener.volume = temp == 1f ? 0 : 1;
        PlayerPrefs.SetInt("audio", (int)AudioListener.volume);
        PlayerPrefs.Save();

        if(AudioListener.volume == 1f)
            soundOptText.text = TextManager.GetString("Sound On");
        else
            soundOptText.text = TextManager.GetString("Sound Off");
    }
    /// <summary>
    /// Flips the saved "help" flag between 0 and 1 and reads it back to choose the label.
    /// </summary>
    private void HintsSwitch()
    {
        float temp = PlayerPrefs.GetInt("help", 1);

        PlayerPrefs.SetInt("help", temp == 1f ? 0 : 1);
        PlayerPrefs.Save();

        if (PlayerPrefs.GetInt("help", 1) == 1)
            helpOptText.text = TextManager.GetString("Hints On");
        else
            helpOptText.text = TextManager.GetString("Hints Off");
    }
    /// <summary>
    /// Also sets the global StaticHelpers.FastMove flag to match the new saved value.
    /// </summary>
    private void RndSwitch()
    {
        int temp = PlayerPrefs.GetInt("rnd", 0);

        PlayerPrefs.SetInt("rnd", temp == 1 ? 0 : 1);
        PlayerPrefs.Save();

        if (PlayerPrefs.GetInt("rnd", 0) == 1)
        {
            StaticHelpers.FastMove = true;
            rndOptText.text = TextManager.GetString("Fast move");
        }    
        else
        {
            StaticHelpers.FastMove = false;
            rndOptText.text = TextManager.GetString("Full move");
        }
    }
    /// <summary>
    /// Side 0 is shown as "White" and 1 as "Black", matching InitTexts.
    /// </summary>
    private void ColorSwitch()
    {
        int temp = PlayerPrefs.GetInt("side", 0);

        PlayerPrefs.SetInt("side", temp == 1 ? 0 : 1);
        PlayerPrefs.Save();

        if (PlayerPrefs.GetInt("side", 0) == 0)
            colorOptText.text = TextManager.GetString("White");
        else
            colorOptText.text = TextManager.GetString("Black");
    }

    #endregion
	/// <summary>
	/// Expects a bool at index 0: true enables the online button, and false only stops the spinner.
	/// </summary>
	public void SetOnlineStatus(params object[] args)
	{
		pvpmsg.SetStatus((bool) args [0]);
	}

	public void SetStatusMessage(params object[] args)
	{
		pvpmsg.ShowInfoMsg((string) args [0]);
	}

	public void CheckOnlineStatus(params object[] args)
	{
		pvpmsg.CheckStatus ();
	}
}
