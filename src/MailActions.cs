/// <summary>
/// What a mail's banner leads to (the server's action).
/// </summary>
public enum MailActions
{
    Unknown,
    JoinSocialGroup,
    StoreAction
}
