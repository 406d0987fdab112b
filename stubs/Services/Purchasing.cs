// Stand-in for the Unity IAP package (UnityEngine.Purchasing): initializes with the products the game configures;
// every purchase fails as unpaid (PaymentDeclined) unless a test sets UnityPurchasing.TestPaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Each enum has only the members this stub uses; Unity IAP's ProductType, for one, also has
    /// NonConsumable and Subscription.
    /// </summary>
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }
    public enum InitializationFailureReason { NoProductsAvailable }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    // Store-specific product ids: { id, store... }
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
                ids[store] = id;
        }

        internal string For(string store, string id) { string storeId; return ids.TryGetValue(store, out storeId) ? storeId : id; }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }
    }

    public class StandardPurchasingModule
    {
        // The store of the platform: Google Play, the App Store, or Unity's fake store in the editor.
        internal readonly string storeName = Application.isEditor ? "fake"
            : Application.platform == RuntimePlatform.IPhonePlayer ? AppleAppStore.Name : GooglePlay.Name;

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly StandardPurchasingModule module;
        internal readonly List<Product> products = new List<Product>();

        ConfigurationBuilder(StandardPurchasingModule module) { this.module = module; }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(module); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs = null)
        {
            string storeSpecificId = storeIDs != null ? storeIDs.For(module.storeName, id) : id;
            products.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = storeSpecificId } });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public bool availableToPurchase { get; internal set; } = true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> products;
        internal ProductCollection(List<Product> products) { this.products = products; }

        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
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

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public static class UnityPurchasing
    {
        /// <summary>For tests only: when true, purchases are paid (ProcessPurchase gets a receipt) instead of failing as unpaid.</summary>
        public static bool TestPaid;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var store = new Store(listener, builder);
            // OnInitialized runs synchronously inside Initialize; Unity IAP reports initialization
            // later, asynchronously.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            readonly string storeName;
            int transactions;

            public Store(IStoreListener listener, ConfigurationBuilder builder)
            {
                this.listener = listener;
                storeName = builder.module.storeName;
                products = new ProductCollection(builder.products);
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (product == null || !product.availableToPurchase || !products.products.Contains(product))
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!TestPaid)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = string.Format("GPA.0000-0000-0000-{0:D5}", ++transactions);
                product.receipt = Receipt(product);
                // The PurchaseProcessingResult that ProcessPurchase returns is ignored, so no
                // transaction stays pending here as one can in Unity IAP.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            // Unity IAP's receipt: { Store, TransactionID, Payload } with the store's payload.
            string Receipt(Product product)
            {
                string payload;
                if (storeName == GooglePlay.Name)
                {
                    string json = JsonSerializer.Serialize(new Dictionary<string, object> {
                        { "orderId", product.transactionID }, { "packageName", "com.example.game" },
                        { "productId", product.definition.storeSpecificId }, { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                        { "purchaseState", 0 }, { "purchaseToken", "token." + product.transactionID } });
                    payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", json }, { "signature", "c3RhbmQtaW4=" } });
                }
                else if (storeName == AppleAppStore.Name)
                    payload = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("stand-in receipt " + product.transactionID));
                else
                    payload = "{ \"this\" : \"is a fake receipt\" }";
                return JsonSerializer.Serialize(new Dictionary<string, string> {
                    { "Store", storeName }, { "TransactionID", product.transactionID }, { "Payload", payload } });
            }

            public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

            public void RestoreTransactions(Action<bool> callback)
            {
                // Reports success without replaying any earlier purchase through ProcessPurchase,
                // which Unity IAP's restore does.
                if (callback != null)
                    callback(true);
            }
        }
    }
}
