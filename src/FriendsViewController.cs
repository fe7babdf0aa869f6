/*
 * Shows a friend or invite list from two pools: views keyed by model id, which persist across
 * populates and show or hide, and a positional temp list for search results. The temp rows are
 * destroyed whenever the keyed list is populated, shown, or finishes hiding. Rows are hidden by
 * moving them out of Content and shown by moving them back. Show and Hide update every keyed row
 * before passing the instant flag to the transition base.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FriendsViewController : UITransitionComponent
{
    public GameObject Content;
    public GameObject FriendPrefab;
    public GameObject InvitePrefab;
    public InputField SearchField;

    private Dictionary<int, FriendViewItem> friendsViewItems = new Dictionary<int, FriendViewItem>();
    
    /// <summary>
    /// Search result rows, matched to models by index rather than by id, and never entered in the
    /// keyed dictionary.
    /// </summary>
    private List<FriendViewItem> tempList = new List<FriendViewItem>();

    public void PopulateFriends(FriendModel[] friends, bool withTemp = false)
    {
        // Always asks for buttons to be restored on reused rows; rows created new are shown
        // through the overload without a button flag.
        Populate(friends, FriendPrefab, true);
    }

    public void PopulateInvites(FriendModel[] invites, bool withTemp = false, bool restoreBtns = false)
    {
        if (withTemp)
        {
            // Search mode hides every keyed row and fills the temp list, leaving the keyed views
            // and their data untouched for later.
            foreach(var item in friendsViewItems.Values)
            {
                HideItem(item);
            }
            PopulateTemp(invites, InvitePrefab, restoreBtns);
        }
        else
        {
            Populate(invites, InvitePrefab, restoreBtns);
        }
    }

    private void ClearTempListSearch()
    {
        foreach (var i in tempList)
        {
            Destroy(i.gameObject);
        }
        tempList.Clear();
    }

    /// <summary>
    /// All keyed items are hidden first, and only ids in models are shown again; newly created ones
    /// are shown by InitFriendItem. A model whose id already exists reuses its view, initialised
    /// again with the model's data.
    /// </summary>
    private void Populate(FriendModel[] models, GameObject prefab, bool restoreBtns = false)
    {
        // Destroying the search rows first means a full populate always ends any search view.
        ClearTempListSearch();

        foreach(var item in friendsViewItems.Values)
        {
            HideItem(item);
        }

        FriendViewItem fItem;
        for (int i = 0; i < models.Length; i++)
        {
            if (!friendsViewItems.TryGetValue(models[i].id, out fItem))
            {
                // Ids absent from models stay hidden but remain in the dictionary, so a later Show
                // displays them again.
                friendsViewItems.Add(models[i].id, CreateFriendItem(models[i], prefab));
            }
            else
            {
                InitFriendItem(models[i], fItem, restoreBtns);
            }
        }
    }

    private void PopulateTemp(FriendModel[] models, GameObject prefab, bool restoreBtns = false)
    {
        for (int i = 0; i < models.Length; i++)
        {
            if (tempList.Count > i)
            {
                // With restoreBtns the reused row is shown with the button flag; otherwise it is
                // shown through the plain overload.
                if (restoreBtns)
                {
                    InitFriendItem(models[i], tempList[i], restoreBtns);
                }
                else
                {
                    InitFriendItem(models[i], tempList[i]);
                }
            }
            else
            {
                tempList.Add(CreateFriendItem(models[i], prefab));
            }
        }
        // Surplus search rows are hidden, not destroyed, so the next search can reuse them.
        for (int i = models.Length; i < tempList.Count; i++)
        {
            HideItem(tempList[i]);
        }
    }

    public void Remove(int id)
    {
        FriendViewItem fItem;
        // Only keyed rows can be removed; search rows with the same id are left in place.
        if (friendsViewItems.TryGetValue(id, out fItem))
        {
            friendsViewItems.Remove(id);
            Destroy(fItem.gameObject);
        }
    }

    public void OnEnteretText()
    {
        // Forwards the current search text to the logic side, which is expected to answer with a
        // search populate event.
        SendActiveLogic("end_entered_search", new object[] { SearchField.text });
    }

    public void Show(bool instant = false)
    {
        // Clearing the search field and the temp rows makes every Show start from the full keyed
        // list.
        if (SearchField != null) SearchField.text = string.Empty;
        ClearTempListSearch();
        foreach (var item in friendsViewItems.Values)
        {
            ShowItem(item);
        }
        base.Show(instant);
    }

    public void Hide(bool instant = false)
    {
        foreach (var item in friendsViewItems.Values)
        {
            HideItem(item);
        }
        base.Hide(instant);
    }

    protected override void HandleOnMoved(object o)
    {
        // Move events that arrive while not hiding are not forwarded to the base at all; at the
        // end of a hide the search rows are destroyed and the keyed rows are hidden.
        if (hideStart)
        {
            base.HandleOnMoved(o);
            ClearTempListSearch();
            foreach (var item in friendsViewItems.Values)
            {
                HideItem(item);
            }
        }
    }

    private FriendViewItem CreateFriendItem(FriendModel model, GameObject prefab)
    {
        FriendViewItem friendView = Instantiate(prefab).GetComponent<FriendViewItem>();
        InitFriendItem(model, friendView);
        return friendView;
    }

    private void HideItem(FriendViewItem friend)
    {
        friend.transform.SetParent(transform, false);
        friend.Hide();
    }

    /// <summary>
    /// Passes initBtn through to the item's Show; the single-argument overload uses the item's
    /// default.
    /// </summary>
    private void ShowItem(FriendViewItem friend, bool initBtn)
    {
        friend.transform.SetParent(Content.transform, false);
        friend.Show(initBtn);
    }

    private void ShowItem(FriendViewItem friend)
    {
        friend.transform.SetParent(Content.transform, false);
        friend.Show();
    }

    private void InitFriendItem(FriendModel model, FriendViewItem friend)
    {
        friend.InitFriend(model);
        ShowItem(friend);
    }

    private void InitFriendItem(FriendModel model, FriendViewItem friend, bool initBtn)
    {
        friend.InitFriend(model);
        ShowItem(friend, initBtn);
    }
}
