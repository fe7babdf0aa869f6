/*
 * Runs the mail screen: it links the preview list and the selected-message panel, turns their
 * clicks into commands for the logic layer, and updates the new-mail badge. A row's remove button
 * and a friend reaction in the open message both reach one handler, which drops the mail, recounts
 * the badge, closes the open message and reports the reaction with the mail's id. Global events
 * drive showing, hiding, list refreshes and selection.
 */
using ru.galnenex.logic;
using UnityEngine;
using UnityEngine.UI;

public class MessagesView : UIComponent
{
    public Image NewMsgIcon;
    public Text NewMsgCountText;
    public Text FeedbackBtnText, RefreshMailBtnText;


    public MessagesPreviewController PreviewController;
    public SelectedMessageViewController SelectedMessage;
    
    
    private bool complexHide;

    public override void _Start()
    {
        FeedbackBtnText.text = TextManager.GetString("FEEDBACK");
        RefreshMailBtnText.text = TextManager.GetString("REFRESH");
        SetNewMsg(0);

        PreviewController.OnMailSelected += PreviewController_OnMailSelected;
        // A row removal is routed to the friend-reaction handler, since both deliver the reaction
        // in Args[0] and the MailModel in Args[1].
        PreviewController.OnMailRemoved += SelectedMessage_OnFriendReactButtonClicked;
        SelectedMessage.OnBannerClicked += SelectedMessage_OnBannerClicked;
        SelectedMessage.OnFriendReactButtonClicked += SelectedMessage_OnFriendReactButtonClicked;

        // A false state from the preview list hides the mail screen.
        PreviewController.OnMoved = o =>
        {
            if (!(bool) o)
                Hide();
        };
        base._Start();
    }

    private void PreviewController_OnMailRemoved(object[] args)
    {
    }

    private void SelectedMessage_OnFriendReactButtonClicked(object[] args)
    {
        var mail = args[1] as MailModel;

        PreviewController.RemoveMessage(mail);
        // The badge shows the rows left after removal, e.g. 3 rows become 2.
        SetNewMsg(PreviewController.Mails.Count);
        SelectedMessage.HideSelectedMessage();
        SendActiveLogic("end_inc_friend_request", new object[] { args[0], (args[1] as MailModel).id });
    }

    private void SelectedMessage_OnBannerClicked(object[] args)
    {
        SendActiveLogic("end_mail_banner_clicked", (MailModel) args[0]);
    }

    /// <summary>
    /// A message of the game (not a friend request, which is answered) is read once it is shown.
    /// </summary>
    private void PreviewController_OnMailSelected(object[] args)
    {
        var mail = (MailModel) args[0];
        SendActiveLogic("end_mail_selected", mail);
        if (mail.msg_id != MsgId.Friend)
            SendActiveLogic("end_system_msg_read", new object[] { true, new[] { mail.id } });
    }

    /// <summary>
    /// Hides this view first, then both panels passing true; does nothing unless shown.
    /// </summary>
    public void HideMenuComplete()
    {
        if (isShow)
        {
            Hide();
            complexHide = true;
            PreviewController.Hide(complexHide);
            SelectedMessage.Hide(complexHide);
        }
    }

    public override void Show()
    {
        complexHide = false;
        base.Show();
        PreviewController.Show(false);
        SelectedMessage.Show(false);
    }

    /// <summary>
    /// Only toggles the panels' GameObjects, without their Show or Hide transitions.
    /// </summary>
    public void HideMessages()
    {
        PreviewController.gameObject.SetActive(false);
        SelectedMessage.gameObject.SetActive(false);
    }

    public void ShowMessages()
    {
        PreviewController.gameObject.SetActive(true);
        SelectedMessage.gameObject.SetActive(true);
    }

    public void OnFriendReact(int reaction)
    {
        SendActiveLogic("end_inc_friend_request", new object[0]);
    }

    /// <summary>
    /// Any count above zero shows the icon with the number; zero or below hides the icon and clears
    /// the text.
    /// </summary>
    private void SetNewMsg(int count)
    {
        if (count > 0)
        {
            NewMsgIcon.enabled = true;
            NewMsgCountText.text = count.ToString();
        }
        else
        {
            NewMsgIcon.enabled = false;
            NewMsgCountText.text = string.Empty;
        }
    }

    /// <summary>
    /// The badge count is the number of rows after syncing, which leaves out self mails.
    /// </summary>
    private void UpdateMsgList(MailsListModel mails)
    {
        PreviewController.PopulateMessageList(mails.mails);
        SetNewMsg(PreviewController.Mails.Count);
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_hide_menu_complete":
                HideMenuComplete();
                break;
            case "on_close_menus":
                PreviewController.Hide(false);
                SelectedMessage.Hide(false);
                break;
            case "on_show_msg":
                Show();
                break;
            case "on_hide_msg":
                Hide();
                break;
            case "on_update_msg_list":
                // Args[0] must be a MailsListModel here, and a boxed int for on_set_new_msg, or
                // the casts throw.
                UpdateMsgList((MailsListModel) args.Args[0]);
                break;
            case "on_set_new_msg":
                SetNewMsg((int) args.Args[0]);
                break;
            case "on_select_msg":
                SelectedMessage.Show((MailModel) args.Args[0]);
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }
}
