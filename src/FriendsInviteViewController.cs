/*
 * Keeps a pool of invite row views that is reused by position: Populate rebinds the first rows to
 * the given models, creates rows when the pool is too short, and hides the extra ones. Remove
 * destroys the row for a model id and shrinks the pool, so later rows move down one position for
 * the next Populate.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FriendsInviteViewController : UIComponent
{
    public GameObject Content;
    public GameObject FriendInvitePrefab;

    private List<FriendViewItem> friendsViews = new List<FriendViewItem>();

    public void Populate(FriendModel[] friends)
    {
        for (int i = 0; i < friends.Length; i++)
        {
            // With 5 pooled rows and 3 models, rows 0 to 2 are rebound and shown, and rows 3 and 4
            // are hidden but kept for reuse.
            if (friendsViews.Count > i)
            {
                InitFriendItem(friends[i], friendsViews[i]);
            }
            else
            {
                friendsViews.Add(CreateFriendItem(friends[i]));
            }
        }
        for (int i = friends.Length; i < friendsViews.Count; i++)
        {
            HideItem(friendsViews[i]);
        }
    }

    public void Remove(int id)
    {
        // SingleOrDefault throws InvalidOperationException if two rows share the id; no match
        // leaves the pool unchanged.
        FriendViewItem f = friendsViews.SingleOrDefault((v) => { return v.Model.id == id; });
        if (f != null)
        {
            friendsViews.Remove(f);
            Destroy(f.gameObject);
        }
    }

    private FriendViewItem CreateFriendItem(FriendModel model)
    {
        FriendViewItem friendView = Instantiate(FriendInvitePrefab).GetComponent<FriendViewItem>();
        InitFriendItem(model, friendView);
        return friendView;
    }

    private void HideItem(FriendViewItem friend)
    {
        // Moving the row out of Content takes it off the visible list while keeping the object
        // alive for later reuse.
        friend.transform.SetParent(transform, false);
        friend.Hide();
    }

    private void InitFriendItem(FriendModel model, FriendViewItem friend)
    {
        friend.InitFriend(model);
        friend.transform.SetParent(Content.transform, false);
        friend.Show();
    }
}
