using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Store receipts still to be confirmed by the game server. They are kept in PlayerPrefs under
/// "receipts" (JSON) and loaded on creation, so a receipt the server has not taken survives a
/// restart; the answer to "receipt" removes it by its transaction id.
/// </summary>
public class ReceiptCollection : IEnumerable<AppStoreReceiptModel>
{
    private const string SaveKey = "receipts";

    private List<AppStoreReceiptModel> receipts;

    public ReceiptCollection()
    {
        receipts = JsonConvert.DeserializeObject<List<AppStoreReceiptModel>>(PlayerPrefs.GetString(SaveKey, "[]"))
            ?? new List<AppStoreReceiptModel>();
    }

    public int Count
    {
        get { return receipts.Count; }
    }

    public void Add(AppStoreReceiptModel receipt)
    {
        receipts.Add(receipt);
    }

    public void RemoveByTransactionId(string transactionId)
    {
        receipts.RemoveAll(r => r.TransactionID == transactionId);
    }

    public void SaveReceipts()
    {
        PlayerPrefs.SetString(SaveKey, JsonConvert.SerializeObject(receipts));
        PlayerPrefs.Save();
    }

    public IEnumerator<AppStoreReceiptModel> GetEnumerator()
    {
        return receipts.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
