/*
 * Routes global logic events by name to two FriendsViewController lists (friends and invites), the
 * buttons panel and three selector objects. _Start builds the category-to-selector map and hooks
 * BtnsPanel.OnMoved, so it must run before any "on_select" event is handled. Show resets
 * complexHide and shows the panel, while a completed menu hide closes the lists and panel without
 * their transition. Most list events act only while isShow is true, so populate and remove events
 * that arrive while hidden are dropped.
 */
using ru.galnenex.logic;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Friend view controller.
/// </summary>
public class FriendsController : UIComponent
{
    public Text FriendsBtnText;
    public Text BlockBtnText;
    public Text InviteBtnText;

    public GameObject FriendsSelector;
    public GameObject BlockedSelector;
    public GameObject InviteSelector;

    public FriendsViewController Friends;
    public FriendsViewController Invites;

    public UITransitionComponent BtnsPanel;

    /// <summary>
    /// Keys are the category strings that "on_select" compares against; a null selector object is
    /// allowed and skipped.
    /// </summary>
    private Dictionary<string, GameObject> selectors;

    /// <summary>
    /// Set true only by HideMenuComplete, where it is passed as the instant flag to the children's
    /// Hide, and reset by Show.
    /// </summary>
    private bool complexHide = false;

    public override void _Start()
    {
        selectors = new Dictionary<string, GameObject>()
        {
            { "friends", FriendsSelector },
            { "blocked", BlockedSelector },
            { "invite", InviteSelector }
        };

        // The panel reports its movement as a boxed bool; false makes this controller Hide, and a
        // non-bool argument would throw InvalidCastException on unboxing.
        BtnsPanel.OnMoved = (o) =>
        {
            if (!(bool)o) Hide();
        };

        base._Start();
    }

    public override void Show()
    {
        complexHide = false;
        base.Show();
        BtnsPanel.Show();
    }

    public void HideMenuComplete()
    {
        // The isShow guard makes repeated completion events harmless; only the first one hides the
        // lists and the panel.
        if (isShow)
        {
            base.Hide();
            complexHide = true;
            if (Friends != null)
                Friends.Hide(complexHide);
            if (Invites != null)
                Invites.Hide(complexHide);
            BtnsPanel.Hide(complexHide);
        }
    }

    protected override void InitText()
    {
        if (FriendsBtnText != null) FriendsBtnText.text = TextManager.GetString("FRIENDS");
        if (BlockBtnText != null) BlockBtnText.text = TextManager.GetString("BLACKLIST");
        if (InviteBtnText != null) InviteBtnText.text = TextManager.GetString("INVITE");
    }

    /// <summary>
    /// Activates only the selector whose key equals cat and deactivates the rest, e.g. "blocked"
    /// turns on BlockedSelector and turns off the other two; an unknown or null cat deactivates all
    /// three.
    /// </summary>
    private void SelectCategory(string cat)
    {
        foreach (var s in selectors)
        {
            if (s.Value != null)
            {
                if (s.Key.Equals(cat))
                    s.Value.SetActive(true);
                else
                    s.Value.SetActive(false);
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
            case "on_show_friends":
                Show();
                break;
            case "on_close_menus":
                // Hides the lists and panel with their transition but not this controller, and
                // without the isShow guard.
                if (Friends != null)
                    Friends.Hide();
                if (Invites != null)
                    Invites.Hide();
                BtnsPanel.Hide();
                break;
            case "on_hide_friends":
                Hide();
                break;
            case "on_select":
                SelectCategory(args.Args[0] as string);
                break;
            case "on_show_list":
                // Swaps to the friends list at once; "on_show_list_first" below differs only in
                // showing Friends with its transition.
                if (Invites != null && isShow)
                    Invites.Hide(true);
                if (Friends != null)
                    Friends.Show(true);
                break;
            case "on_show_list_first":
                if (Invites != null && isShow)
                    Invites.Hide(true);
                if (Friends != null)
                    Friends.Show();
                break;
            case "on_show_invite":
                // Only the Invites show is guarded by isShow; Friends is hidden either way.
                if (Invites != null && isShow)
                    Invites.Show(true);
                if (Friends != null)
                    Friends.Hide(true);
                break;
            case "on_populate_list":
                // args.Args is cast as a whole, which succeeds only when its runtime type is
                // FriendModel[]; any other object[] throws InvalidCastException.
                if (Friends != null && isShow)
                    Friends.PopulateFriends((FriendModel[])args.Args);
                break;
            case "on_populate_invite":
                if (Invites != null && isShow)
                    Invites.PopulateInvites((FriendModel[])args.Args, false, true);
                break;
            case "on_populate_search_invite":
                if (Invites != null && isShow)
                    Invites.PopulateInvites((FriendModel[])args.Args, true, true);
                break;
            case "on_remove_friend_from_list":
                // The id is unboxed, so Args[0] must be a boxed int or this throws.
                if (Friends != null && isShow)
                    Friends.Remove((int)args.Args[0]);
                break;
            case "on_invite_friend_vk":
                if (Invites != null && isShow)
                    Invites.Remove((int)args.Args[0]);
                break;
        }
    }
}
