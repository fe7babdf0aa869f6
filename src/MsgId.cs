/// <summary>
/// Kind of a mail: a friend request or another message (the server's msg_id).
/// </summary>
public enum MsgId
{
    Unknown,
    Friend
}
