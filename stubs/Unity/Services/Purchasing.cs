// Stand-in for Unity IAP (UnityEngine.Purchasing), the app store's billing. It never takes a
// payment: every purchase asked for is answered unpaid with OnPurchaseFailed(PaymentDeclined).
// Only a test can hand a listener a paid purchase, by building a PurchaseEventArgs itself.
// Every call is logged.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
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

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>Null for a product that was never paid for.</summary>
        public string receipt { get; private set; }

        public Product(ProductDefinition definition, ProductMetadata metadata, string receipt = null)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.receipt = receipt;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;

        public ProductCollection(List<Product> products)
        {
            _products = products;
        }

        public Product WithID(string id)
        {
            return _products.Find(product => product.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            Debug.Log("Billing: StandardPurchasingModule.Instance()");
            return _instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored and each call gives a new, empty builder, whereas in
        /// Unity IAP the module supplies the store.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            Debug.Log("Billing: ConfigurationBuilder.Instance()");
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Debug.Log("Billing: AddProduct(" + id + ", " + type + ")");
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Initializes at once with the products asked for; no prices are known, so each has an
        /// empty metadata.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("Billing: Initialize(" + builder.products.Count + " products)");
            if (builder.products.Count == 0)
            {
                Debug.Log("Billing: OnInitializeFailed(" + InitializationFailureReason.NoProductsAvailable + ")");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            var products = new List<Product>();
            foreach (var definition in builder.products)
            {
                products.Add(new Product(definition, EmptyMetadata()));
            }
            Debug.Log("Billing: OnInitialized()");
            listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
        }

        internal static ProductMetadata EmptyMetadata()
        {
            return new ProductMetadata(string.Empty, string.Empty, string.Empty, string.Empty, 0m);
        }

        private class ExtensionProvider : IExtensionProvider
        {
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener _listener;

            public ProductCollection products { get; private set; }

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            /// <summary>
            /// Never processes a payment: the purchase is always answered unpaid.
            /// </summary>
            public void InitiatePurchase(string productId)
            {
                Debug.Log("Billing: InitiatePurchase(" + productId + ")");
                // An id that was not configured gets a new Consumable product and is declined with
                // PaymentDeclined, where Unity IAP reports ProductUnavailable.
                var product = products.WithID(productId) ?? new Product(new ProductDefinition(productId, ProductType.Consumable), EmptyMetadata());
                Debug.Log("Billing: OnPurchaseFailed(" + productId + ", " + PurchaseFailureReason.PaymentDeclined + ")");
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
