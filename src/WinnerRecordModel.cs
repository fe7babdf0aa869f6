/// <summary>
/// A row of the top players; place is the slot, rank - 1. view is the row showing it, set by
/// WinnerRecordView.Init.
/// </summary>
public class WinnerRecordModel : IRecord
{
    public WinnerRecordView view;

    public WinnerRecordModel(int place, int id, int score, string username, string avatar, bool itsMe)
    {
        Place = place;
        Id = id;
        Score = score;
        Username = username;
        Avatar = avatar;
        ItsMe = itsMe;
    }

    public int Place { get; private set; }
    public int Id { get; private set; }
    public int Score { get; private set; }
    public string Username { get; private set; }
    public string Avatar { get; private set; }
    public bool ItsMe { get; private set; }
}
