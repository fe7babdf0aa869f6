/*
 * Chat window that adds one "PrivateMesItem" prefab per message to a scroll list, mirroring the
 * opponent's entries and playing a sound for them. Typed text is tracked through OnTextChanged and
 * sent to the logic as "end_submit_message". Nothing is added locally on submit; entries appear
 * only through "on_new_message" or a restored history. Show and Hide copy the visibility into
 * StaticHelpers.ChatIsShow, which UIBotPanel reads when deciding whether to show the unread sign.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ru.galnenex.logic;
using System.Linq;
using System.Text;

public class UIChat : UIComponent
{
    void RestoreChatHistory(params object[] args)
    {
        // The history keeps only the texts, "[name]: message", so an entry is the player's own
        // when it starts with the player's name.
        List<string> list = args[0] as List<string>;

        for (int i = 0; i < list.Count; i++)
        {
            SetNewMessage(list[i], list[i].StartsWith("[" + StaticHelpers.MyName + "]: "));
        }
    }


    public InputField InputField;

    public Transform scrollContainer;

    public Text PlaceHolder;

    public Text CloseChatBtnText;

    public Text SendBtnText;

    /// <summary>
    /// Kept so Clear can destroy every entry when a new game starts.
    /// </summary>
    List<GameObject> items = new List<GameObject>();

    string inputText = string.Empty;

    public override void _Start()
    {
        if (!InputField)
        {
            InputField = GetComponentInChildren<InputField>();
        }
        StaticHelpers.ChatIsShow = false;
        // Submitting reads this copy, not InputField.text.
        InputField.onValueChange.AddListener(OnTextChanged);
        base._Start();
    }


    public void OnTextChanged(string text)
    {
        inputText = text;
    }

    public void OnSubmitClick(string s)
    {
        AddNewLineToChat();
    }

    protected override void InitText()
    {
        CloseChatBtnText.text = TextManager.GetString("BACK");
        SendBtnText.text = TextManager.GetString("SEND");
        PlaceHolder.text = TextManager.GetString("Type message here...");
    }

    void AddNewLineToChat()
    {
        if (inputText.Length > 0)
        {
            StringBuilder stb = new StringBuilder(inputText);
            // For example, "a|b\n" is sent as "aIb".
            stb.Replace("|", "I").Replace("\n", string.Empty).Replace("\t", string.Empty);
            inputText = string.Empty;
            // Both copies are cleared before sending, so a second submit sends nothing.
            InputField.text = string.Empty;
            SendActiveLogic("end_submit_message", new string[] { stb.ToString() });
        }
    }

    public void SetNewMessage(params object[] args)
    {

        GameObject go = (GameObject)Instantiate(Resources.Load("PrivateMesItem"));
        go.GetComponentInChildren<Text>().text = args[0] as string;
        go.transform.SetParent(scrollContainer, false);
        items.Add(go);

        // args[1] false marks the opponent's message, which is mirrored and plays a sound.
        if (!(bool)args[1])
        {
            go.GetComponent<UIChatOppositeComponent>().MirrorComponent();
            GetComponent<AudioSource>().Play();
        }

    }

    Button sendBtn;

    public override void Show()
    {
        base.Show();
        // isShow has already been updated by base.Show, so the shared flag follows it.
        StaticHelpers.ChatIsShow = isShow;

        if (sendBtn == null)
        {
            // The button is looked up once and cached; SingleOrDefault throws if more than one
            // button is named "SendBtn".
            sendBtn = buttons.SingleOrDefault(b => b.name == "SendBtn");
        }

        if (sendBtn != null)
        {
            sendBtn.interactable = true;
        }

    }

    public override void Hide()
    {
        base.Hide();
        StaticHelpers.ChatIsShow = isShow;

    }

    void Clear()
    {
        if (items != null)
        {
            foreach (var go in items)
            {
                Destroy(go);
            }

            items.Clear();
        }
    }

    protected override void HandleOnGlobalEvent(System.Object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_new_message":
                {
                    SetNewMessage(args.Args[0], args.Args[1]);
                    break;
                }
            case "on_chat_show":
                Show();
                break;
            case "on_chat_hide":
                Hide();
                break;
            case "on_restore_chat_history":
                RestoreChatHistory(args.Args[0]);
                break;
            case "on_create_game":
                Clear();
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }
}
