// Stand-in for Photon's ExitGames.Client.Photon library (not the SDK): the data types that the game's
// Photon client reads and writes. Hashtable is a Dictionary<object, object> whose indexer answers null
// for a missing key and whose foreach yields DictionaryEntry, as Photon's does.
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

    public enum StatusCode
    {
        Connect = 1024,
        Disconnect = 1025,
        TimeoutDisconnect = 1040,
        DisconnectByServerUserLimit = 1042,
        DisconnectByServerLogic = 1043
    }

    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; return key != null && TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }

        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
                yield return new DictionaryEntry(pair.Key, pair.Value);
        }

        public override string ToString() { return this.ToStringFull(); }
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public string ToStringFull()
        {
            return string.Format("OperationResponse {0}: ReturnCode: {1}. Parameters: {2}", OperationCode, ReturnCode, Parameters.ToStringFull());
        }
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
    }

    public static class SupportClass
    {
        /// <summary>"{key=value, ...}", with nested dictionaries written out the same way.</summary>
        public static string ToStringFull(this IDictionary origin)
        {
            if (origin == null) return "null";
            var parts = new List<string>();
            IDictionaryEnumerator e = origin.GetEnumerator();
            while (e.MoveNext()) parts.Add(e.Key + "=" + Full(e.Value));
            return "{" + string.Join(", ", parts) + "}";
        }

        static string Full(object value)
        {
            if (value is IDictionary) return ((IDictionary)value).ToStringFull();
            if (value is string[]) return "[" + string.Join(", ", (string[])value) + "]";
            return value == null ? "null" : value.ToString();
        }
    }
}
