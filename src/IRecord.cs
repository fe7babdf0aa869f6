/// <summary>
/// One row of a leaderboard list.
/// </summary>
public interface IRecord
{
    int Place { get; }
    int Id { get; }
    int Score { get; }
    string Username { get; }
    string Avatar { get; }
    bool ItsMe { get; }
}
