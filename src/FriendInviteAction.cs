/// <summary>
/// The player's answer to a friend request. The logic sends it as an int, the isAccepted code of
/// the friend reply (op 134), so the values are fixed.
/// </summary>
public enum FriendInviteAction
{
    Cancel = 0,
    Confirm = 1,
    Block = 2
}
