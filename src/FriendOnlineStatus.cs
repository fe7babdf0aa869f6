/// <summary>
/// Where an online friend is (the server's status).
/// </summary>
public enum FriendOnlineStatus
{
    Unknown,
    Ingame,
    Lobby
}
