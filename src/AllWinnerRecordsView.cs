using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The top players of the leaderboard: a WinnerRecordView row per record of the collection given
/// to Init, following the collection as the logic fills and clears it. Rows are reused, and the
/// ones left over are hidden.
/// </summary>
public class AllWinnerRecordsView : UITransitionComponent
{
    public GameObject Content;
    public GameObject RecordPrefab;

    private RecordCollection collection;
    private List<WinnerRecordView> rows = new List<WinnerRecordView>();
    private int shown;

    /// <summary>
    /// a[0] is the RecordCollection; the rows of the one before are hidden.
    /// </summary>
    public void Init(object[] a)
    {
        if (collection != null)
        {
            collection.OnAdded -= HandleOnAdded;
            collection.OnCleared -= HandleOnCleared;
        }
        HandleOnCleared();

        collection = (RecordCollection)a[0];
        collection.OnAdded += HandleOnAdded;
        collection.OnCleared += HandleOnCleared;
        for (int i = 0; i < collection.Count; i++)
        {
            HandleOnAdded(collection[i]);
        }
    }

    private void HandleOnAdded(params object[] args)
    {
        var record = (IRecord)args[0];
        if (shown >= rows.Count)
        {
            var obj = Instantiate(RecordPrefab) as GameObject;
            obj.name = RecordPrefab.name;
            obj.transform.SetParent(Content.transform, false);
            rows.Add(obj.GetComponent<WinnerRecordView>());
        }

        var row = rows[shown++];
        row.Show();
        row.Init(record.Place, record.Id, record.Score, record.Username, record.ItsMe, record);
    }

    private void HandleOnCleared(params object[] args)
    {
        for (int i = 0; i < shown; i++)
        {
            rows[i].Hide();
        }
        shown = 0;
    }
}
