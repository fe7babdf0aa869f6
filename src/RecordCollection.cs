using System.Collections.Generic;
using ru.galnenex.narde;

/// <summary>
/// The rows of one leaderboard list. The logic hands it to the view first and fills it when the
/// server answers, so the view follows OnAdded (the record) and OnCleared.
/// </summary>
public class RecordCollection
{
    private List<IRecord> records = new List<IRecord>();

    public event NardiController.DChanged OnAdded;
    public event NardiController.DChanged OnCleared;

    public int Count
    {
        get { return records.Count; }
    }

    public IRecord this[int index]
    {
        get { return records[index]; }
    }

    public void Add(IRecord record)
    {
        records.Add(record);
        if (OnAdded != null)
            OnAdded(record);
    }

    public void Clear()
    {
        records.Clear();
        if (OnCleared != null)
            OnCleared();
    }

    /// <summary>
    /// True when a row has this score item's user name and score.
    /// </summary>
    public bool Contains(ScoreTableItem item)
    {
        foreach (IRecord r in records)
        {
            if (r.Username == item.username && r.Score == (int)item.score)
                return true;
        }
        return false;
    }
}
