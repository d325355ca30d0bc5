// Stand-in for the billing service (Unity IAP, UnityEngine.Purchasing, and the Google Play store
// behind it). Initialize answers at the next frame with the configured products, priced by the
// stand-in's own table, and no receipts. Every purchase fails as unpaid (PaymentDeclined) unless
// a test has called FakeStore.PayNextPurchase() first: that purchase then gets a Google Play
// style receipt with a new purchase token. Receipts live only in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        /// <summary>
        /// Prints the price with two decimals and the currency code, where Unity IAP gives the
        /// store's own localized price text.
        /// </summary>
        public string localizedPriceString => localizedPrice.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + isoCurrencyCode;
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Every product is offered in this stub, while in Unity IAP the store decides which
        /// products can be bought.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void ContinuePromotionalPurchases();
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
        {
            Products.AddRange(products);
            return this;
        }
    }

    public abstract class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new FakeStore(listener, builder.Products);
            Engine.Schedule(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>The store behind the stand-in: unpaid unless a test pays.</summary>
    public sealed class FakeStore : IStoreController, IExtensionProvider
    {
        private static bool s_PayNext;
        private readonly IStoreListener m_Listener;

        internal FakeStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            m_Listener = listener;
            products = new ProductCollection(definitions.Select(d => new Product
            {
                definition = d,
                metadata = new ProductMetadata {localizedPrice = PriceOf(d.id), isoCurrencyCode = "USD"}
            }).ToArray());
        }

        /// <summary>For a test's own call only: the next purchase is paid.</summary>
        public static void PayNextPurchase()
        {
            s_PayNext = true;
        }

        private static decimal PriceOf(string id)
        {
            if (id.Contains("week")) return 2.99m;
            if (id.Contains("annual") || id.Contains("year")) return 29.99m;
            return 0.99m;
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            bool paid = s_PayNext;
            s_PayNext = false;
            Engine.Schedule(() =>
            {
                if (!paid)
                {
                    Debug.Log("Billing: purchase of " + product.definition.id + " not paid");
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }

                string token = Guid.NewGuid().ToString("N");
                string json = "{\"packageName\":\"" + Application.identifier + "\",\"productId\":\"" + product.definition.id + "\",\"purchaseToken\":\"" + token + "\"}";
                // The payload holds only the purchase JSON, without the signature that Google Play
                // receipts in Unity IAP also carry.
                string payload = "{\"json\":" + Newtonsoft.Json.JsonConvert.ToString(json) + "}";
                product.transactionID = token;
                product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + token + "\",\"Payload\":" + Newtonsoft.Json.JsonConvert.ToString(payload) + "}";
                // The returned Complete or Pending is ignored here, whereas Unity IAP keeps a
                // Pending purchase open until it is confirmed.
                m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            // Every extension asked for is null in this stub, while Unity IAP hands back an
            // extension object for the ones it registers.
            return default;
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
}
