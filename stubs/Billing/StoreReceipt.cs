// Stand-in store receipts (not a real store's format): the stand-in billing issues one for a paid
// purchase, and the stand-in of the game's server checks it. A receipt is
// "standin|<productId>|<transactionId>|<HMAC-SHA256 hex of the part before the last '|'>" under a
// fixed key. Part of stubs/Stubs.csproj, which the server references.
using System;
using System.Security.Cryptography;
using System.Text;

namespace StandIn.Billing
{
    public static class StoreReceipt
    {
        private const string Prefix = "standin";
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("nardi stand-in store key");

        /// <summary>A signed receipt for a paid purchase. The ids must be non-empty and hold no '|'.</summary>
        public static string Issue(string productId, string transactionId)
        {
            if (string.IsNullOrEmpty(productId) || productId.IndexOf('|') >= 0)
                throw new ArgumentException("bad product id", "productId");
            if (string.IsNullOrEmpty(transactionId) || transactionId.IndexOf('|') >= 0)
                throw new ArgumentException("bad transaction id", "transactionId");
            string body = Prefix + "|" + productId + "|" + transactionId;
            return body + "|" + Convert.ToHexString(Sign(body));
        }

        /// <summary>True when receipt was made by Issue (and not altered); then the ids are set.</summary>
        public static bool Verify(string receipt, out string productId, out string transactionId)
        {
            productId = null;
            transactionId = null;
            if (receipt == null) return false;
            string[] parts = receipt.Split('|');
            if (parts.Length != 4 || parts[0] != Prefix || parts[1].Length == 0 || parts[2].Length == 0)
                return false;
            byte[] given;
            try { given = Convert.FromHexString(parts[3]); }
            catch (FormatException) { return false; }
            if (!CryptographicOperations.FixedTimeEquals(given, Sign(Prefix + "|" + parts[1] + "|" + parts[2])))
                return false;
            productId = parts[1];
            transactionId = parts[2];
            return true;
        }

        private static byte[] Sign(string body)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Key))
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(body));
        }
    }
}
