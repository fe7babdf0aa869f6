using Newtonsoft.Json;
using ru.galnenex.logic;
using ru.galnenex.narde;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The shop's store: on on_init_unibill it opens the store with the shop's items, buys an item on
/// on_buy_item or on_fastbuy_item and restores on on_restore_purchases. A bought item's receipt is
/// kept in the controller's receipts, for the server to check, and the logic gets
/// end_purchased_item; a failed purchase end_purchase_failed, a cancelled one
/// end_purchase_cancelled; a restore end_restore_finished.
/// </summary>
public class StoreController : AssignerBase, IAssigner, IStoreListener
{
    private IStoreController store;
    private IExtensionProvider extensions;
    private NardiController controller;

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_init_unibill":
                controller = (NardiController)args.Args[0];
                if (store == null)
                {
                    ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                    for (int i = 0; i < controller.shop.Count; i++)
                        builder.AddProduct(controller.shop[i].ItemId, controller.shop[i].ItemType);
                    UnityPurchasing.Initialize(this, builder);
                }
                break;
            case "on_buy_item":
            case "on_fastbuy_item":
                if (store == null)
                    SendActiveLogic("end_purchase_failed");
                else
                    store.InitiatePurchase((string)args.Args[0]);
                break;
            case "on_restore_purchases":
                if (extensions == null)
                    SendActiveLogic("end_restore_finished", false);
                else
                    extensions.GetExtension<IAppleExtensions>().RestoreTransactions(ok => SendActiveLogic("end_restore_finished", ok));
                break;
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        store = controller;
        this.extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("Store: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        controller.receipts.Add(JsonConvert.DeserializeObject<AppStoreReceiptModel>(e.purchasedProduct.receipt));
        controller.receipts.SaveReceipts();
        SendActiveLogic("end_purchased_item", new object[] { e.purchasedProduct.definition.id });
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        SendActiveLogic(reason == PurchaseFailureReason.UserCancelled ? "end_purchase_cancelled" : "end_purchase_failed");
    }
}
