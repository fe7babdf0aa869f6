using System;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Helpers for the realtime tables and the request dictionaries.
/// </summary>
public static class ExtClass
{
    /// <summary>
    /// The value under key, or default(T) when the table is null, the key is missing or the value
    /// does not convert to T. Table keys are bytes: an int key that is not found is also looked up
    /// as a byte, so GetValue(t, 0) reads key (byte)0.
    /// </summary>
    public static T GetValue<T>(Hashtable table, object key)
    {
        if (table == null || key == null)
        {
            return default(T);
        }

        object value;
        if (!table.TryGetValue(key, out value) && key is int)
        {
            int k = (int)key;
            if (k >= byte.MinValue && k <= byte.MaxValue)
            {
                table.TryGetValue((byte)k, out value);
            }
        }

        if (value == null)
        {
            return default(T);
        }
        if (value is T)
        {
            return (T)value;
        }
        try
        {
            return (T)Convert.ChangeType(value, typeof(T));
        }
        catch (Exception)
        {
            return default(T);
        }
    }

    /// <summary>
    /// Whether value occurs in source under the given comparison; false for a null source.
    /// </summary>
    public static bool Contains(string source, string value, StringComparison comparison)
    {
        return source != null && value != null && source.IndexOf(value, comparison) >= 0;
    }

    /// <summary>
    /// Copies every pair of other into dict; a key already there takes the new value.
    /// </summary>
    public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> dict, IDictionary<TKey, TValue> other)
    {
        foreach (KeyValuePair<TKey, TValue> pair in other)
        {
            dict[pair.Key] = pair.Value;
        }
    }

    /// <summary>
    /// Puts value under key, replacing any value already there.
    /// </summary>
    public static void AddOrReplace<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value)
    {
        dict[key] = value;
    }
}
