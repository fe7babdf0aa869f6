using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of the leaderboard: a row per record of the collection given to Init, following the
/// collection as the logic fills and clears it. Rows are reused, and the ones left over are hidden.
/// </summary>
public abstract class RecordRowsView<TRow> : UITransitionComponent where TRow : UIComponent
{
    public GameObject Content;
    public GameObject RecordPrefab;

    private RecordCollection collection;
    private List<TRow> rows = new List<TRow>();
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

    protected abstract void InitRow(TRow row, IRecord record);

    private void HandleOnAdded(params object[] args)
    {
        if (shown >= rows.Count)
        {
            var obj = Instantiate(RecordPrefab);
            obj.name = RecordPrefab.name;
            obj.transform.SetParent(Content.transform, false);
            rows.Add(obj.GetComponent<TRow>());
        }

        var row = rows[shown++];
        row.Show();
        InitRow(row, (IRecord)args[0]);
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
