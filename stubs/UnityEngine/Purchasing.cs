// Stand-in for Unity IAP's UnityEngine.Purchasing (not the SDK): a store with no money behind it.
// Every purchase fails as unpaid (PaymentDeclined), restore finds nothing, and a paid purchase happens
// only after a test's own call has set StandInStore.Paid; its receipt comes in Unity IAP's shape
// {"Store", "TransactionID", "Payload"}, the Payload signed by StandIn.Billing.StoreReceipt. Only
// the members the game's store adapter calls.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using StandIn.Billing;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseFailureReason { PaymentDeclined, UserCancelled }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public string transactionID;
        public string receipt;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, ProductType> products = new Dictionary<string, ProductType>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products[id] = type;
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.products);
            // Calls OnInitialized straight away, inside Initialize, where Unity IAP reports
            // initialization later, once the store has answered.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store of this machine. Paid is false unless a test sets it.
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public static bool Paid;

        private readonly IStoreListener listener;
        private readonly Dictionary<string, ProductType> products;

        internal StandInStore(IStoreListener listener, Dictionary<string, ProductType> products)
        {
            this.listener = listener;
            this.products = products;
        }

        public void InitiatePurchase(string productId)
        {
            ProductType type;
            var product = new Product { definition = new ProductDefinition { id = productId }, transactionID = Guid.NewGuid().ToString("N") };
            if (!products.TryGetValue(productId, out type) || !Paid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.definition.type = type;
            product.receipt = new JsonObject { ["Store"] = "StandIn", ["TransactionID"] = product.transactionID,
                ["Payload"] = StoreReceipt.Issue(productId, product.transactionID) }.ToJsonString();
            // The result of ProcessPurchase is ignored here, so a Pending purchase is neither kept
            // nor delivered again, unlike Unity IAP, which holds it until it is confirmed.
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        /// <summary>
        /// Reports success without replaying any earlier purchase through ProcessPurchase, unlike
        /// Unity IAP's restore.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) { callback(true); }
    }
}
