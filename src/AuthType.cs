/// <summary>
/// How the player signed in, sent to the server as its number (acc_type) and kept in PlayerPrefs
/// "authtype". Unknown is 0, the value of a fresh install.
/// </summary>
public enum AuthType
{
    Unknown = 0,
    None,
    Guest,
    VK,
    FB,
    GPGS,
    GC
}
