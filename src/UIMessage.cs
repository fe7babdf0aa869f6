/*
 * Message panel that stores the reason it was opened with and closes only when Hide is given the
 * same reason; it can also show Again and Menu buttons.
 */
using UnityEngine;
using ru.galnenex.logic;
using ru.galnenex.settings;
using UnityEngine.UI;

public class UIMessage : GameComponentBase, IGameComponent
{
    public Text UIText;
    public GameObject Message;
    public GameObject AgainBtn;
    public GameObject MenuBtn;

    private string reason = string.Empty;

    void Start()
    {
        // reason starts empty, so hiding with an empty string closes the panel at start.
        Hide(string.Empty);
    }

    void Update()
    {

    }

    public void SetText(params object[] pargs)
    {
        // The real arguments come nested in pargs[0] as an object array: the text, then the
        // reason, then a bool that shows both buttons when true.
        object[] args = pargs[0] as object[];

        if (args != null && args.Length > 0)
        {
            Debug.LogError(ru.galnenex.utils.U.ToString(args));
            if (UIText)
                UIText.text = args[0] as string;

            if (args.Length>1)
                reason = args[1] as string;
            if (args.Length > 2)
            {
                if ((bool) args[2])
                {
                    AgainBtn.SetActive(true);
                    MenuBtn.SetActive(true);
                }
            }
        }
    }

    public override event DLogicEvent OnResult;

    public override void Show(params object[] args)
    {
        Message.SetActive(true);
    }

    public override void Hide(params object[] args)
    {
        // Hide needs at least one argument; both buttons are hidden whatever reason is given.
        if(reason == args[0] as string)
            Message.SetActive(false);

        AgainBtn.SetActive(false);
        MenuBtn.SetActive(false);
    }

    public void OnBtnClick(string nameBtn)
    {
        OnResult(this, new LogicEventArgs(nameBtn));
    }
}
