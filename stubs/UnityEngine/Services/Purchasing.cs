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
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public interface IPurchasingModule { }
    public interface IStoreConfiguration { }
    public interface IMicrosoftConfiguration : IStoreConfiguration { bool useMockBillingSystem { get; set; } }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    // Store ids of a product: new IDs { { "com.x.pack1", GooglePlay.Name }, ... }
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) byStore[s] = id; }
        internal string For(string store) => byStore.TryGetValue(store, out string id) ? id : null;
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => byStore.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConfigurationBuilder
    {
        class Config : IMicrosoftConfiguration { public bool useMockBillingSystem { get; set; } }
        readonly Config config = new Config();
        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public T Configure<T>() where T : IStoreConfiguration => (T)(object)config;
        public ConfigurationBuilder AddProduct(string id, ProductType type) => AddProduct(id, type, null);
        // The stand-in store is Google Play: its store id is the product's store-specific id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id, storeIDs?.For(GooglePlay.Name) ?? id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public override bool Equals(object o) => o is ProductDefinition d && d.id == id;
        public override int GetHashCode() => id.GetHashCode();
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
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public class ProductCollection
    {
        readonly Product[] items;
        internal ProductCollection(Product[] items) { this.items = items; }
        public Product[] all => items;
        public Product WithID(string id) => items.FirstOrDefault(p => p.definition.id == id);
        public Product WithStoreSpecificID(string id) => items.FirstOrDefault(p => p.definition.storeSpecificId == id);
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
            Product[] items = builder.products.Select(d => new Product
            {
                definition = d, availableToPurchase = true,
                metadata = new ProductMetadata { localizedTitle = d.id, localizedDescription = d.id, isoCurrencyCode = StandInStore.currency,
                    localizedPrice = StandInStore.price, localizedPriceString = StandInStore.price.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + StandInStore.currency }
            }).ToArray();
            StandInStore.Calls.Add("Initialize " + string.Join(",", items.Select(p => p.definition.id)));
            if (items.Length == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
            StandInStore store = new StandInStore(listener, new ProductCollection(items));
            listener.OnInitialized(store, store);
        }
    }

    // Stand-in only: the store behind UnityPurchasing, with the switches tests use.
    public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // Whether purchases and restores are paid; false (unpaid) by default and after Engine.Reset.
        public static bool pay;
        // The price every product shows.
        public static decimal price = 0.99m;
        public static string currency = "USD";
        // "Initialize <ids>", "InitiatePurchase <id> paid|unpaid", "ProcessPurchase <id> <result>",
        // "ConfirmPendingPurchase <id>", "RestoreTransactions paid|unpaid".
        public static readonly List<string> Calls = new List<string>();
        static int transactions;

        static StandInStore() { Engine.OnReset += () => { pay = false; price = 0.99m; currency = "USD"; Calls.Clear(); }; }

        readonly IStoreListener listener;
        internal StandInStore(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

        public ProductCollection products { get; }
        public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;

        public void InitiatePurchase(string productId)
            => InitiatePurchase(products.WithID(productId) ?? new Product { definition = new ProductDefinition(productId, productId, ProductType.Consumable), metadata = new ProductMetadata() });

        public void InitiatePurchase(Product product)
        {
            bool known = products.WithID(product.definition.id) != null;
            Calls.Add("InitiatePurchase " + product.definition.id + (pay && known ? " paid" : " unpaid"));
            if (!known) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable); return; }
            if (!pay) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
            string tid = "STANDIN." + (++transactions);
            product.transactionID = tid;
            string json = "{\"orderId\":\"" + tid + "\",\"productId\":\"" + product.definition.storeSpecificId + "\",\"purchaseState\":0,\"purchaseToken\":\"" + tid + "\"}";
            string payload = "{\"json\":\"" + Esc(json) + "\",\"signature\":\"\"}";
            product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + tid + "\",\"Payload\":\"" + Esc(payload) + "\"}";
            PurchaseProcessingResult r = listener.ProcessPurchase(new PurchaseEventArgs(product));
            Calls.Add("ProcessPurchase " + product.definition.id + " " + r);
        }

        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\"", "\\\"");

        public void ConfirmPendingPurchase(Product product) => Calls.Add("ConfirmPendingPurchase " + product.definition.id);

        public void RestoreTransactions(Action<bool> callback)
        {
            Calls.Add("RestoreTransactions " + (pay ? "paid" : "unpaid"));
            callback?.Invoke(pay);
        }

        public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
    }
}
