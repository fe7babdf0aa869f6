using System;
using System.Collections.Generic;
using UnityEngine;
using ru.galnenex.narde;

/// <summary>
/// The shop's items. They are saved in PlayerPrefs under "save_shop_items" as the items'
/// GetStringData strings one after another, and loaded back through ItemModel's string
/// constructor, which reads the same order (the save percent and the OSX id are not kept).
/// </summary>
public class ItemCollection
{
    private const string SaveKey = "save_shop_items";

    private List<ItemModel> items = new List<ItemModel>();

    public int Count
    {
        get { return items.Count; }
    }

    public ItemModel this[int index]
    {
        get { return items[index]; }
    }

    public void Add(ItemModel item)
    {
        items.Add(item);
    }

    public void SetItemPurchase(string itemId, bool purchased)
    {
        foreach (ItemModel item in items)
        {
            if (item.ItemId == itemId)
                item.Purchased = purchased;
        }
    }

    public void SaveData()
    {
        string data = string.Empty;
        foreach (ItemModel item in items)
        {
            data += item.GetStringData();
        }
        PlayerPrefs.SetString(SaveKey, data);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Adds the saved items; with nothing saved the collection stays as it is.
    /// </summary>
    public void LoadData()
    {
        string data = PlayerPrefs.GetString(SaveKey, string.Empty);
        foreach (string entry in data.Split(new[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] f = entry.Split(',');
            if (f.Length != 10)
            {
                Debug.LogError("ItemCollection: bad saved item " + entry);
                continue;
            }
            items.Add(new ItemModel(f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7], f[8], f[9]));
        }
    }
}
