using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// History tab of the profile: one OnlineHistoryItemView row per online game. Rows are reused in
/// order; the ones left over are hidden, not destroyed.
/// </summary>
public class OnlineHistoryView : UITransitionComponent
{
    public GameObject Content;
    public GameObject ItemPrefab;

    private List<OnlineHistoryItemView> items = new List<OnlineHistoryItemView>();

    public void Populate(HistoryModel[] history)
    {
        for (int i = 0; i < history.Length; i++)
        {
            if (i >= items.Count)
            {
                var obj = Instantiate(ItemPrefab);
                obj.name = ItemPrefab.name;
                obj.transform.SetParent(Content.transform, false);
                items.Add(obj.GetComponent<OnlineHistoryItemView>());
            }

            items[i].Show();
            items[i].Init(history[i]);
        }

        for (int i = history.Length; i < items.Count; i++)
        {
            items[i].Hide();
        }
    }
}
