// Stand-in for Unity IAP (UnityEngine.Purchasing): UnityPurchasing.Initialize answers OnInitialized
// on the next frame with the products the game registered (duplicates counted once), each priced from
// the stand-in's own small catalogue. The store answers unpaid: InitiatePurchase ends in
// OnPurchaseFailed(UserCancelled) on the next frame, unless a test has set StandInStore.PayNextPurchase,
// which makes that one purchase go to ProcessPurchase with a fresh transaction id and a receipt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { UserCancelled }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id) { this.id = id; }
        public string id { get; private set; }
        public string storeSpecificId { get { return id; } }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(decimal price, string currency) { localizedPrice = price; isoCurrencyCode = currency; }
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }
    }

    public class Product
    {
        internal Product(string id, decimal price, string currency)
        {
            definition = new ProductDefinition(id);
            metadata = new ProductMetadata(price, currency);
        }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> all;
        internal ProductCollection(List<Product> all) { this.all = all; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        /// <summary>Registers a product; an id registered before is kept once.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!ids.Contains(id)) ids.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore.Controller(listener, builder.ids);
            StandInStore.Later(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>The stand-in's store (not a Unity name): its catalogue, and the switch tests use to pay.</summary>
    public static class StandInStore
    {
        /// <summary>Set by a test: the next purchase is paid and goes to ProcessPurchase. Used up by that purchase.</summary>
        public static bool PayNextPurchase;

        const string Currency = "USD";

        /// <summary>The catalogue: a price for the products it knows, 0.99 for the others.</summary>
        static decimal PriceOf(string id)
        {
            switch (id)
            {
                case "com.welrevo.candycroc.pencil_01": return 0.99m;
                case "com.example.pen3": return 1.99m;
                default: return 0.99m;
            }
        }

        // Made on first use, as Player.Reset clears statics without running their initializers again.
        static List<KeyValuePair<int, Action>> pending;
        static Runner runner;

        internal sealed class Controller : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            internal Controller(IStoreListener listener, List<string> ids)
            {
                this.listener = listener;
                products = new ProductCollection(ids.Select(id => new Product(id, PriceOf(id), Currency)).ToList());
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                bool pay = PayNextPurchase;
                PayNextPurchase = false;
                Later(() =>
                {
                    if (!pay)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                        return;
                    }
                    product.transactionID = "GPA.standin." + Guid.NewGuid().ToString("N");
                    product.receipt = Receipt(product.definition.id, product.transactionID);
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }

            public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

            public void RestoreTransactions(Action<bool> callback) { Later(() => callback(true)); }
        }

        /// <summary>
        /// A store receipt: {"Store","TransactionID","Payload"}, the Payload being JSON text with the
        /// purchase data ("json", JSON text that carries the productId) and its "signature".
        /// </summary>
        static string Receipt(string productId, string transactionId)
        {
            var options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            string json = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", transactionId }, { "productId", productId }, { "purchaseState", 0 },
                { "purchaseToken", "standin-token-" + transactionId },
            }, options);
            string payload = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "json", json }, { "signature", "standin-signature" },
            }, options);
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", "GooglePlay" }, { "TransactionID", transactionId }, { "Payload", payload },
            }, options);
        }

        /// <summary>Runs the store's answer on a later frame, from a hidden object kept across scenes.</summary>
        internal static void Later(Action answer)
        {
            if (runner == null)
            {
                var go = new GameObject("[StandInStore]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            if (pending == null) pending = new List<KeyValuePair<int, Action>>();
            pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
        }

        sealed class Runner : MonoBehaviour
        {
            void Update()
            {
                if (pending == null) return;
                foreach (var due in pending.Where(p => p.Key < Time.frameCount).ToList())
                {
                    pending.Remove(due);
                    try { due.Value(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
