using System.ComponentModel;

namespace ru.galnenex.narde
{
    /// <summary>
    /// Reply to receipt: on OK the balance with the purchase added; on ERR msg tells why.
    /// </summary>
    public class ReceiptModel
    {
        [DefaultValue("")]
        public string status { get; set; }

        [DefaultValue("")]
        public string transactionId { get; set; }

        public int balance { get; set; }

        [DefaultValue("")]
        public string msg { get; set; }
    }
}
