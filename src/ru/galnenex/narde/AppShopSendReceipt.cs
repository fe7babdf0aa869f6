namespace ru.galnenex.narde
{
    using System.Collections.Generic;

    /// <summary>
    /// Sends the receipts of the store purchases to the server ("appshopsendreceipt"), which
    /// checks them and gives the coins; then returns to the logic named in args[0]. A receipt the
    /// server does not answer stays for a later try.
    /// </summary>
    public class AppShopSendReceipt : MenuLogicBase
    {
        private string nameBlock;
        private int waiting;

        public override void OnEnter(params object[] args)
        {
            nameBlock = (string)args[0];
            waiting = Controller.receipts.Count;
            if (waiting == 0)
            {
                ParentAdvanced.SetActiveLogic(nameBlock);
                return;
            }
            foreach (AppStoreReceiptModel receipt in Controller.receipts)
            {
                ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_init", new Dictionary<string, object>()
                {
                    {"cmd", "receipt"},
                    {"uid", AfApi.UUID},
                    {"store", receipt.Store},
                    {"transactionId", receipt.TransactionID},
                    {"receipt", receipt.Payload}
                }, "POST");
            }
            ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 10f, "end_late_receipt");
        }

        protected override void ExecuteReceipt(string data)
        {
            base.ExecuteReceipt(data);
            if (--waiting == 0)
                ParentAdvanced.SetActiveLogic(nameBlock);
        }

        public override void End(params object[] args)
        {
            if ((string)args[0] == "end_late_receipt" && waiting > 0)
            {
                waiting = 0;
                ParentAdvanced.SetActiveLogic(nameBlock);
            }
        }
    }
}
