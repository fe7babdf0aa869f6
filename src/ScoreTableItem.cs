using System.ComponentModel;

/// <summary>
/// A leaderboard row. Two rows are equal when rank, score and name agree.
/// </summary>
public class ScoreTableItem
{
    public int rank { get; set; }

    public double score { get; set; }

    [DefaultValue("")]
    public string username { get; set; }

    [DefaultValue("")]
    public string avatar { get; set; }

    public override bool Equals(object obj)
    {
        ScoreTableItem other = obj as ScoreTableItem;
        return other != null && other.rank == rank && other.score == score && other.username == username;
    }

    public override int GetHashCode()
    {
        return rank ^ score.GetHashCode() ^ (username != null ? username.GetHashCode() : 0);
    }
}
