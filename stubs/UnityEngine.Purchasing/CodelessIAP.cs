// Stand-in for Unity IAP (UnityEngine.Purchasing), codeless flavour: products and prices come from the catalog the
// game ships (Data/IAPProductCatalog.json); the store declines every purchase (onPurchaseFailed) unless a test
// approves the next one; restoring finds only what was bought in this run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined, DuplicateTransaction }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool hasReceipt { get; internal set; }
    }

    public class CodelessIAPStoreListener
    {
        public const string CatalogFile = "IAPProductCatalog.json";

        // Test-only switch: the next purchase is approved by the store, then it is false again. Never set by the game or the example.
        public static bool ApproveNextPurchase;

        static CodelessIAPStoreListener instance;
        public static CodelessIAPStoreListener Instance => instance ??= new CodelessIAPStoreListener(LoadCatalog());

        readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

        CodelessIAPStoreListener(JObject catalog)
        {
            string currency = (string)catalog["isoCurrencyCode"], symbol = (string)catalog["currencySymbol"] ?? "";
            foreach (JObject p in (JArray)catalog["products"])
            {
                decimal price = (decimal)p["price"];
                var product = new Product
                {
                    definition = new ProductDefinition { id = (string)p["id"], type = Enum.Parse<ProductType>((string)p["type"]) },
                    metadata = new ProductMetadata
                    {
                        localizedPrice = price, isoCurrencyCode = currency, localizedTitle = (string)p["title"],
                        localizedPriceString = symbol + price.ToString("0.00", CultureInfo.InvariantCulture),
                    },
                };
                products[product.definition.id] = product;
            }
        }

        // Data/ beside the app; else src/Assets/Data found upward from the app or the working directory.
        static JObject LoadCatalog()
        {
            // Products and prices come from a JSON file with a single currency, whereas Unity IAP
            // gets localized prices from the platform store.
            string path = Path.Combine(AppContext.BaseDirectory, "Data", CatalogFile);
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (var dir = new DirectoryInfo(start); !File.Exists(path) && dir != null; dir = dir.Parent)
                    path = Path.Combine(dir.FullName, "src", "Assets", "Data", CatalogFile);
            if (!File.Exists(path)) throw new FileNotFoundException("IAP product catalog not found", CatalogFile);
            return JObject.Parse(File.ReadAllText(path));
        }

        public Product GetProduct(string productId) => productId != null && products.TryGetValue(productId, out Product p) ? p : null;

        public bool IsAlreadyBuyItem(string productId) => GetProduct(productId)?.hasReceipt == true;

        internal void InitiatePurchase(string productId, Action<Product> completed, Action<Product, PurchaseFailureReason> failed)
        {
            bool approved = ApproveNextPurchase;
            ApproveNextPurchase = false;
            Product product = GetProduct(productId);
            // Every purchase is declined unless ApproveNextPurchase was set, and an owned
            // non-consumable fails as DuplicateTransaction, whereas in Unity IAP the platform's
            // payment flow decides.
            PurchaseFailureReason? reason = product == null ? PurchaseFailureReason.ProductUnavailable
                : product.hasReceipt ? PurchaseFailureReason.DuplicateTransaction
                : approved ? (PurchaseFailureReason?)null : PurchaseFailureReason.PaymentDeclined;
            if (reason == null)
            {
                // Receipts are kept only in this object, so ownership is lost when Reset clears
                // the instance or the process ends; a real store keeps them.
                if (product.definition.type != ProductType.Consumable) product.hasReceipt = true;
                Console.WriteLine($"[IAP] purchase of {productId} ({product.metadata.localizedPriceString}) approved");
                completed(product);
                return;
            }
            Console.WriteLine($"[IAP] purchase of {productId} failed: {reason}");
            failed(product, reason.Value);
        }

        internal void RestoreTransactions(Action<bool> done)
        {
            var owned = new List<string>();
            foreach (Product p in products.Values) if (p.hasReceipt) owned.Add(p.definition.id);
            Console.WriteLine("[IAP] restore finished: " + (owned.Count == 0 ? "nothing to restore" : string.Join(", ", owned)));
            done(true);
        }

        internal static void Reset() { instance = null; ApproveNextPurchase = false; }
    }

    // The store button: PurchaseProduct (its On Click) buys productId, or restores when it is a Restore button.
    public class IAPButton : MonoBehaviour
    {
        public enum ButtonType { Purchase, Restore }
        [Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        [Serializable] public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }
        [Serializable] public class OnTransactionsRestoredEvent : UnityEvent<bool> { }

        public string productId;
        public ButtonType buttonType = ButtonType.Purchase;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();
        public OnTransactionsRestoredEvent onTransactionsRestored = new OnTransactionsRestoredEvent();

        public void PurchaseProduct()
        {
            if (buttonType == ButtonType.Restore) CodelessIAPStoreListener.Instance.RestoreTransactions(onTransactionsRestored.Invoke);
            else CodelessIAPStoreListener.Instance.InitiatePurchase(productId, onPurchaseComplete.Invoke, onPurchaseFailed.Invoke);
        }
    }
}
