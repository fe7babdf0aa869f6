/// <summary>
/// A row of the scores around the player; place is the rank.
/// </summary>
public class OtherRecordModel : IRecord
{
    public OtherRecordModel(int place, int id, int score, string username, string avatar, bool itsMe)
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
