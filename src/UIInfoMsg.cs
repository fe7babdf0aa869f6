/*
 * Shows a modal info message in one of three modes chosen by event: plain text with an optional
 * spinning loader, a countdown whose text Update rewrites every frame, or a two-button prompt
 * whose clicks report a name built from a prefix. Hide clears the timer, the loader, the react
 * flag and the canvas-group override, and several other screens' show events hide it.
 */
using UnityEngine;
using ru.galnenex.logic;
using ru.galnenex.settings;
using UnityEngine.UI;

public class UIInfoMsg : UIComponent
{
    public Text text;
    public Button PositiveBtn;
    public Text PositiveBtnText;
    public Button NegativeBtn;
    public Text NegativeBtnText;

    public Image Loader;
    public float RotationSpeed = 250;
    /// <summary>
    /// Seconds left in the countdown started by SetInfoLeave; showTimer decides whether Update runs
    /// it.
    /// </summary>
    private float timer;
    private bool showTimer;
    private string timerText = string.Empty;
    private bool showLoader;

    public CanvasGroup CG;

    private void SetInfo(params object[] args)
    {
        PositiveBtn.gameObject.SetActive(false);
        NegativeBtn.gameObject.SetActive(false);
        // args[1], when present, must be a bool; only true enables the loader image, while either
        // value sets whether Update spins it.
        text.text = args[0] as string;
        if (args.Length > 1)
        {
            showLoader = (bool)args[1];
            if (showLoader)
            {
                Loader.enabled = true;
            }
        }
    }

    private void SetInfoLeave(params object[] args)
    {
        PositiveBtn.gameObject.SetActive(false);
        NegativeBtn.gameObject.SetActive(false);
        timerText = args[0] as string;
        timer = (float)args[1];
        showTimer = true;
    }

    private void SetInfoReact(params object[] args)
    {
        // Old listeners are removed first so a repeated prompt does not also fire earlier
        // handlers; with a prefix P the buttons report "P+Btn" and "P-Btn" through OnBtnClick.
        PositiveBtn.onClick.RemoveAllListeners();
        NegativeBtn.onClick.RemoveAllListeners();
        text.text = args[0] as string;
        string prefBtn = args[1] as string;
        PositiveBtnText.text = args[2] as string;
        NegativeBtnText.text = args[3] as string;
        PositiveBtn.onClick.AddListener(() => { OnBtnClick(prefBtn + "+Btn"); });
        NegativeBtn.onClick.AddListener(() => { OnBtnClick(prefBtn + "-Btn"); });
        PositiveBtn.gameObject.SetActive(true);
        NegativeBtn.gameObject.SetActive(true);
        StaticHelpers.ReactMessageShow = true;
        // The prompt stops following parent canvas-group settings until Hide restores them.
        CG.ignoreParentGroups = true;
    }

    private void Update()
    {
        if (showTimer)
        {
            timer -= Time.deltaTime;
            // Shows the whole seconds left plus one: 2.4 shows 3 and 0.3 shows 1; once the timer
            // reaches zero only the base text stays and the countdown stops.
            SetInfo(timerText + "\n" + ((int)timer + 1));
            if (timer <= 0)
            {
                SetInfo(timerText);
                showTimer = false;
            }
        }

        if (showLoader)
        {
            // Spins the loader about its own position at RotationSpeed degrees per second.
            Loader.rectTransform.RotateAround(Loader.transform.position, -Vector3.forward,
                Time.deltaTime * RotationSpeed);
        }
    }

    public override void Hide()
    {
        showTimer = false;
        StaticHelpers.ReactMessageShow = false;
        showLoader = false;
        Loader.enabled = false;
        CG.ignoreParentGroups = false;
        base.Hide();
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_message_show":
                Show();
                SetInfo(args.Args);
                // A plain message cancels any countdown so Update cannot overwrite its text.
                showTimer = false;
                break;
            case "on_message_show_leave":
                Show();
                SetInfoLeave(args.Args[0], args.Args[1]);
                break;
            case "on_message_show_react":
                Show();
                // An empty argument list only shows the panel; otherwise four arguments are
                // needed: text, button prefix, positive label and negative label.
                if (args.Args.Length > 0)
                    SetInfoReact(args.Args[0], args.Args[1], args.Args[2], args.Args[3]);
                break;
            case "on_ui_message_show":
            case "on_s4op_show":
            case "on_gameresult_show":
            case "on_request_double_message_hide":
            case "on_message_hide":
                Hide();
                break;
        }
    }
}
