// Stand-in for Unity IAP (UnityEngine.Purchasing): products load with ids and prices; every purchase answers unpaid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.Purchasing.StandIn;
using Player = UnityEngine.StandIn.Player;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// There is no NonConsumable member here, unlike Unity IAP's ProductType, so only a
    /// Subscription counts as owned after purchase.
    /// </summary>
    public enum ProductType { Consumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, UserCancelled, PaymentDeclined }
    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    /// <summary>
    /// This controller has no ConfirmPendingPurchase, unlike Unity IAP's, so a product whose
    /// ProcessPurchase returns Pending stays pending and later purchases of it fail with
    /// ExistingPurchasePending.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider { T GetExtension<T>(); }
    public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(decimal price) { localizedPriceString = price.ToString("C", CultureInfo.GetCultureInfo("en-US")); }
        public string localizedPriceString { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition d, decimal price) { definition = d; metadata = new ProductMetadata(price); }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products) { all = products; }
        public Product[] all { get; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Every product is priced 0.99 and formatted as US dollars, where Unity IAP fills
            // metadata from the store's localized listing.
            var store = new Store(listener, new ProductCollection(builder.definitions.Select(d => new Product(d, 0.99m)).ToArray()));
            foreach (var p in store.products.all.Where(p => StoreStandIn.owned.Contains(p.definition.id))) store.GiveReceipt(p);
            Player.RunOnMainThread(() =>
            {
                if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        readonly HashSet<string> pending = new HashSet<string>();
        public Store(IStoreListener l, ProductCollection p) { listener = l; products = p; }
        public ProductCollection products { get; }

        public void InitiatePurchase(string productId) => Buy(products.WithID(productId), productId);
        public void InitiatePurchase(Product product) => Buy(product, product?.definition.id);

        void Buy(Product p, string id)
        {
            bool paid = StoreStandIn.TakePayment();
            StoreStandIn.Purchases.Add(id + (paid ? ":paid" : ":declined"));
            Player.RunOnMainThread(() =>
            {
                if (p == null || !products.all.Contains(p)) listener.OnPurchaseFailed(p, PurchaseFailureReason.ProductUnavailable);
                else if (pending.Contains(id)) listener.OnPurchaseFailed(p, PurchaseFailureReason.ExistingPurchasePending);
                else if (!paid) listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined);
                else
                {
                    GiveReceipt(p);
                    if (p.definition.type != ProductType.Consumable) StoreStandIn.owned.Add(id);
                    Process(p);
                }
            });
        }

        void Process(Product p)
        {
            if (listener.ProcessPurchase(new PurchaseEventArgs(p)) == PurchaseProcessingResult.Pending) pending.Add(p.definition.id);
        }

        /// <summary>
        /// The receipt is built locally in Google Play form on every platform, where Unity IAP
        /// takes it from the store.
        /// </summary>
        internal void GiveReceipt(Product p)
        {
            p.transactionID = Guid.NewGuid().ToString("N");
            var relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            string json = JsonSerializer.Serialize(new
            {
                orderId = p.transactionID, productId = p.definition.id, purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                purchaseState = 0, purchaseToken = p.transactionID, autoRenewing = p.definition.type == ProductType.Subscription
            }, relaxed);
            p.receipt = JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = p.transactionID, Payload = JsonSerializer.Serialize(new { json, signature = "" }, relaxed) }, relaxed);
        }

        public T GetExtension<T>() => this is T t ? t : default;

        /// <summary>
        /// Restore always reports success and replays ProcessPurchase for each owned product, where
        /// Unity IAP asks the Apple store and reports its outcome.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) => Player.RunOnMainThread(() =>
        {
            foreach (var p in products.all.Where(p => StoreStandIn.owned.Contains(p.definition.id))) Process(p);
            callback?.Invoke(true);
        });
    }
}

namespace UnityEngine.Purchasing.StandIn
{
    public static class StoreStandIn
    {
        static bool payNext;
        internal static readonly HashSet<string> owned = new HashSet<string>();
        public static readonly List<string> Purchases = new List<string>();

        static StoreStandIn() { Player.Resetting += () => { payNext = false; owned.Clear(); Purchases.Clear(); }; }

        public static void PayNextPurchase() => payNext = true;

        internal static bool TakePayment() { bool p = payNext; payNext = false; return p; }
    }
}
