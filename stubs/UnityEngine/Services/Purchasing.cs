// Stand-in for Unity IAP (UnityEngine.Purchasing). Not the service; written for this project's
// scripts. UnityPurchasing.Initialize answers the listener at once with the products the builder
// was given. Every purchase and restore answers unpaid (OnPurchaseFailed / false) unless a test has
// set StandInStore.pay = true; then a purchase reaches ProcessPurchase with a receipt. Calls are
// recorded in StandInStore.Calls. Both are reset on Engine.Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum FakeStoreUIMode { StandardUser }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PaymentDeclined }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public interface IMicrosoftConfiguration { bool useMockBillingSystem { get; set; } }
    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }
    public interface IExtensionProvider { T GetExtension<T>(); }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class StandardPurchasingModule
    {
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    // Store ids of a product: new IDs { { "com.x.pack1", GooglePlay.Name }, ... }
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
        public void Add(string id, string store) { byStore[store] = id; }
        internal string For(string store) => byStore.TryGetValue(store, out string id) ? id : null;
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => byStore.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConfigurationBuilder
    {
        class Config : IMicrosoftConfiguration { public bool useMockBillingSystem { get; set; } }
        readonly Config config = new Config();
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored, so no store is chosen from it as in Unity IAP.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public T Configure<T>() => (T)(object)config;
        // The stand-in store is Google Play: its store id is the product's store-specific id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The product type is ignored and only the Google Play id is kept, unlike Unity IAP,
            // which keeps an id for each store.
            products.Add(new ProductDefinition(id, storeIDs.For(GooglePlay.Name) ?? id));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId) { this.id = id; this.storeSpecificId = storeSpecificId; }
        public string id { get; }
        public string storeSpecificId { get; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Always true here, unlike Unity IAP, where the store decides.
        /// </summary>
        public bool availableToPurchase => true;
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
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
            // Fixed metadata stands in for store data: the title and description are the id, and
            // the price is 0.99 USD. OnInitialized is then called synchronously, unlike Unity IAP,
            // which fetches products from the store and answers later.
            Product[] items = builder.products.Select(d => new Product
            {
                definition = d,
                metadata = new ProductMetadata { localizedTitle = d.id, localizedDescription = d.id, isoCurrencyCode = "USD",
                    localizedPrice = 0.99m, localizedPriceString = "0.99 USD" }
            }).ToArray();
            StandInStore.Calls.Add("Initialize " + string.Join(",", items.Select(p => p.definition.id)));
            StandInStore store = new StandInStore(listener, new ProductCollection(items));
            listener.OnInitialized(store, store);
        }
    }

    // Stand-in only: the store behind UnityPurchasing, with the switch tests use.
    public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // Whether purchases and restores are paid; false (unpaid) by default and after Engine.Reset.
        public static bool pay;
        // "Initialize <ids>", "InitiatePurchase <id> paid|unpaid", "ProcessPurchase <id> <result>",
        // "RestoreTransactions paid|unpaid".
        public static readonly List<string> Calls = new List<string>();
        static int transactions;

        static StandInStore() { Engine.OnReset += () => { pay = false; Calls.Clear(); }; }

        readonly IStoreListener listener;
        internal StandInStore(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

        public ProductCollection products { get; }
        public T GetExtension<T>() => (T)(object)this;

        public void InitiatePurchase(string productId)
        {
            Product product = Array.Find(products.all, p => p.definition.id == productId);
            Calls.Add("InitiatePurchase " + productId + (pay ? " paid" : " unpaid"));
            if (!pay) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
            string tid = "STANDIN." + (++transactions);
            product.transactionID = tid;
            // The receipt imitates a Google Play receipt but carries an empty signature, unlike a
            // real store receipt, which is signed.
            string json = "{\"orderId\":\"" + tid + "\",\"productId\":\"" + product.definition.storeSpecificId + "\",\"purchaseState\":0,\"purchaseToken\":\"" + tid + "\"}";
            string payload = "{\"json\":\"" + Esc(json) + "\",\"signature\":\"\"}";
            product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + tid + "\",\"Payload\":\"" + Esc(payload) + "\"}";
            PurchaseProcessingResult r = listener.ProcessPurchase(new PurchaseEventArgs(product));
            Calls.Add("ProcessPurchase " + productId + " " + r);
        }

        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\"", "\\\"");

        public void RestoreTransactions(Action<bool> callback)
        {
            Calls.Add("RestoreTransactions " + (pay ? "paid" : "unpaid"));
            callback(pay);
        }

        /// <summary>
        /// Empty, so the callback is never called and no purchase is ever deferred, unlike Unity
        /// IAP on iOS.
        /// </summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
    }
}
