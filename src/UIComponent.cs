using System.Collections.Generic;
using ru.galnenex.logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The base of the uGUI views. It hears the logics' global events, sends its buttons to the
/// active logic as "btn_" + the button's name, and shows or hides its object.
/// </summary>
public class UIComponent : MonoBehaviour
{
    public List<Button> buttons = new List<Button>();

    protected Dictionary<string, Button> buttonsDict = new Dictionary<string, Button>();
    protected bool isShow;
    protected bool initedText;
    private bool started;

    public LogicControllerAdvancedBase Controller { get; private set; }

    /// <summary>
    /// Joins the view to the controller's global events, once; the scene's entry does it for every
    /// view, and a view made later joins itself.
    /// </summary>
    public void Join(LogicControllerAdvancedBase controller)
    {
        if (Controller != null)
            return;
        Controller = controller;
        controller.OnGlobalEvent += HandleOnGlobalEvent;
    }

    void Awake()
    {
        GameMainLogic.Join(gameObject);
        _Awake();
    }

    void Start()
    {
        Started();
    }

    /// <summary>
    /// A view is set up once, when it starts or when it is first shown, whichever comes first: a
    /// view made and shown in the same frame is shown set up.
    /// </summary>
    private void Started()
    {
        if (started)
            return;
        started = true;
        _Start();
    }

    public virtual void _Awake()
    {
        isShow = gameObject.activeSelf;
        foreach (Button b in buttons)
        {
            if (b != null && !buttonsDict.ContainsKey(b.name))
                buttonsDict.Add(b.name, b);
        }
    }

    public virtual void _Start()
    {
        if (!initedText)
        {
            InitText();
            initedText = true;
        }
    }

    protected virtual void InitText()
    {
    }

    public virtual void Show()
    {
        isShow = true;
        gameObject.SetActive(true);
        Started();
    }

    public virtual void Hide()
    {
        isShow = false;
        gameObject.SetActive(false);
    }

    public virtual void OnBtnClick(string name)
    {
        SendActiveLogic("btn_" + name);
    }

    /// <summary>
    /// All the buttons of a view that is shown; a hidden view's are left as they are, for the screen
    /// shown later turns on only the buttons it names.
    /// </summary>
    protected void Enable(bool enable)
    {
        if (!isShow)
            return;
        foreach (Button b in buttons)
            EnableBtn(enable, b.name);
    }

    public virtual void EnableBtn(bool enable, string name)
    {
        Button b;
        if (buttonsDict.TryGetValue(name, out b))
            b.interactable = enable;
    }

    public virtual void EnableSelect(bool enable, string[] names)
    {
        foreach (string name in names)
            EnableBtn(enable, name);
    }

    /// <summary>
    /// The buttons' events: all on or off (of a view shown), or only the named ones (the rest left as
    /// they are).
    /// </summary>
    protected virtual void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_btn_enable":
                Enable(true);
                break;
            case "on_btn_disable":
                Enable(false);
                break;
            case "on_btn_enable_only":
                EnableSelect(true, args.Args as string[] ?? new string[0]);
                break;
            case "on_btn_disable_only":
                EnableSelect(false, args.Args as string[] ?? new string[0]);
                break;
        }
    }

    protected void SendActiveLogic(params object[] args)
    {
        if (Controller != null)
            Controller.Do(args);
    }

    protected void SendEventDirect(LogicEventArgs args)
    {
        if (Controller != null)
            Controller.DoGlobalEvent(this, args.EventName, args.Args);
    }
}
