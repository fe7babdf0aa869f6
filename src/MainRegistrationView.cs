/*
 * Drives the login panel: global logic events show or hide it, post a warning text and switch its
 * sign-in buttons between interactive and not, and clicks go back to the logic as "btn_..."
 * messages. _Start builds the button list from the four isActive flags, and SetActiveButtons later
 * walks that list, so _Start has to run before any event that touches the buttons. Update clears a
 * posted warning once five seconds have passed, and any later warning restarts that count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ru.galnenex.narde;
using ru.galnenex.logic;

public class MainRegistrationView : AssignerBase, IAssigner {
    public Canvas mainCanvas;
    public GameObject ThisUIObject;
    public GameObject LoginObj;
    public GameObject RenameObj;
    public Text warningMsg;
    public Image warningShadow;
    public Text RegText;
    /// <summary>
    /// Holds only the buttons whose isActive flag was set; SetActiveButtons toggles these and no
    /// others.
    /// </summary>
    private List<Button> buttons;
    /// <summary>
    /// Warning timer state: SetWarningMsg with text sets it, Update advances it, and it is cleared
    /// after 5 seconds.
    /// </summary>
    private bool showWarning = false;
    private float dTimeShowWarning = 0.0f;
    public GameObject contentButtons;
    public bool isActiveFacebook;
    public bool isActiveVKontakte;
    public bool isActiveGooglePlus;
    public bool isActiveTwitter;
    public Button facebookBtn;
    public Button vkontakteBtn;
    public Button googleplusBtn;
    public Button twitterBtn;
    public Image GPImage;
    public Sprite GPlus;
    public Sprite GC;

    bool firstInit = false;

    #region handlers
    /// <summary>
    /// The four auth events lock the buttons while a sign-in runs, and on_enable_btns unlocks them
    /// again.
    /// </summary>
    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_show_registration":
                Show();
                break;
            case "on_hide_registration":
                Hide();
                break;
            case "on_show_fail":
                // A non-empty Args array shows its first item as the warning, while an empty one
                // clears it.
                SetWarningMsg(args.Args);
                break;
            case "on_auth_vk":
            case "on_auth_fb":
            case "on_auth_g+":
            case "on_auth_gc":
                SetActiveButtons(false);
                break;
            case "on_enable_btns":
                SetActiveButtons(true);
                break;
        }
    }

    protected override void HandleOnResult(object sender, LogicEventArgs args)
    {
        
    }
    #endregion

    #region Unity functions

    public override void _Start()
    {
        firstInit = true;

        AddBtnToContainer();
        // Starts hidden, so a later on_show_registration is needed to bring the panel up.
        Hide();
        GPImage.sprite = GPlus;
    }
	
    // Update is called once per frame
    void Update () {
        if(showWarning)
        {
            // Accumulates frame time; for example, at 60 fps about 300 frames reach the 5-second
            // mark.
            dTimeShowWarning += Time.deltaTime;

            if (dTimeShowWarning >= 5.0f)
            {
                showWarning = false;
                dTimeShowWarning = 0;

                // Called with no arguments, so the text is emptied and the shadow hidden.
                SetWarningMsg();
            }
        }
	}
	#endregion

    #region MainRegistration

    public void Show()
    {
        // The label is localized only after _Start has set firstInit.
        if (firstInit && RegText != null)
        {
            RegText.text = TextManager.GetString("Log in with");
            firstInit = true;
        }

        if (mainCanvas != null)
        {
            mainCanvas.enabled = true;
        }

        if (ThisUIObject != null)
        {
            ThisUIObject.SetActive(true);
        }


        // Every show starts with a cleared warning and unlocked buttons.
        SetWarningMsg();
        SetActiveButtons(true);
    }

	
	public void Hide()
    {
        if (mainCanvas != null)
        {
            mainCanvas.enabled = false;
        }

        if (ThisUIObject != null)
        {
            ThisUIObject.SetActive(false);
        }

        // Buttons are also made non-interactive, so none reacts while the panel is hidden.
        SetActiveButtons(false);
    }
    #endregion

    #region Clicks buttons
    /// <summary>
    /// Maps the name a UI button passes to a logic message; any other name sends nothing.
    /// </summary>
    public void OnBtnClick( string nameBtn)
    {
        switch (nameBtn)
        {
            case ("Facebook"):
                SendActiveLogic("btn_FacebookBtn");
                break;
            case ("VKontakte"):
                SendActiveLogic("btn_VKontakteBtn");
                break;
            case ("GooglePlus"):
                SendActiveLogic("btn_GooglePlusBtn");
                break;
            case ("Twitter"):
                SendActiveLogic("btn_TwitterBtn");
                break;
            case ("Rename"):
                SendActiveLogic("btn_RenameBtn");
                break;
            case ("Back"):
                SendActiveLogic("btn_BackBtn");
                break;
        }
    }
    #endregion

    #region AddButtons

    private void AddBtnToContainer()
    {
        // The list is rebuilt from scratch, so a repeated call does not duplicate entries.
        buttons = new List<Button>();

        SetButtonInteractive(isActiveFacebook, facebookBtn);
        SetButtonInteractive(isActiveVKontakte, vkontakteBtn);
        SetButtonInteractive(isActiveGooglePlus, googleplusBtn);
        SetButtonInteractive(isActiveTwitter, twitterBtn);
    }

    /// <summary>
    /// A disabled network's button is hidden and left out of the list. An enabled one is added and
    /// moved under contentButtons with worldPositionStays false, so it keeps its local layout
    /// there.
    /// </summary>
    private void SetButtonInteractive(bool isActive, Button btn)
    {
        btn.interactable = isActive;

        btn.gameObject.SetActive(isActive);

        if (isActive)
        {
            buttons.Add(btn);
            btn.transform.SetParent(contentButtons.transform, false);
        }

     
    }
    #endregion

    #region Set Value
    /// <summary>
    /// Reads only args[0], as a string. warningShadow is switched together with the text, so it
    /// must be assigned whenever warningMsg is.
    /// </summary>
    public void SetWarningMsg(params object[] args)
    {
        if (warningMsg != null)
        {
            if (args.Length == 0)
            {
                warningMsg.text = string.Empty;
                warningShadow.gameObject.SetActive(false);
            }
            else
            {
                warningMsg.text = (string)args[0];
                warningShadow.gameObject.SetActive(true);

                showWarning = true;
                // Restarts the timer, so each new warning gets its own full 5 seconds.
                dTimeShowWarning = 0.0f;
            }
        }
    }

    /// <summary>
    /// Expects args[0] to be a bool; the cast throws for anything else.
    /// </summary>
    public void SetActiveButtons(params object[] args)
    {

        foreach (var btn in buttons)
        {
            btn.interactable = (bool)args[0];
        }
    }
    #endregion
}
