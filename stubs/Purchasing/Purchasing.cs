// Stands in for Unity IAP (UnityEngine.Purchasing): a store that knows the products it was
// initialised with and answers every purchase at once: unpaid, to OnPurchaseFailed, unless a
// test has set the next purchase as paid with UnityPurchasing.PayNextPurchase.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule s_Instance;

        public static StandardPurchasingModule Instance()
        {
            if (s_Instance == null)
                s_Instance = new StandardPurchasingModule();
            return s_Instance;
        }
    }

    public class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public enum ProductType
    {
        /// <summary>
        /// Only Consumable is defined here; Unity IAP's ProductType also has NonConsumable and
        /// Subscription.
        /// </summary>
        Consumable
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    // Store name -> the product's id in that store.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private Dictionary<string, string> m_Ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
                m_Ids[store] = id;
        }

        internal string IdFor(string store)
        {
            string id;
            return m_Ids.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return m_Ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> m_Products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored and a new empty builder is returned on each call; in Unity IAP
        /// the modules decide which store the products are configured for.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The stand-in plays the Google Play store, so that is the store-specific id.
            string storeId = storeIDs != null ? storeIDs.IdFor(GooglePlay.Name) : null;
            m_Products.Add(new ProductDefinition(id, storeId ?? id));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        internal ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        private List<Product> m_Products = new List<Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (ProductDefinition d in definitions)
                m_Products.Add(new Product(d));
        }

        public Product WithID(string id)
        {
            foreach (Product p in m_Products)
            {
                if (p.definition.id == id)
                    return p;
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IUnityChannelExtensions
    {
    }

    public static class UnityPurchasing
    {
        private static IStoreListener s_Listener;
        private static string s_PaidTransactionID;
        private static string s_PaidReceipt;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            s_Listener = listener;
            // OnInitialized runs before Initialize returns and offers every configured product; in
            // Unity IAP initialisation finishes later, after the store has been asked for the
            // products.
            listener.OnInitialized(new StoreController(new ProductCollection(builder.m_Products)), new ExtensionProvider());
        }

        // Test entry: the next purchase is paid, with the given transaction and receipt.
        public static void PayNextPurchase(string transactionID, string receipt)
        {
            s_PaidTransactionID = transactionID;
            s_PaidReceipt = receipt;
        }

        private class StoreController : IStoreController
        {
            private ProductCollection m_Products;

            public StoreController(ProductCollection products)
            {
                m_Products = products;
            }

            public ProductCollection products
            {
                get { return m_Products; }
            }

            public void InitiatePurchase(Product product)
            {
                if (s_PaidTransactionID == null)
                {
                    s_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = s_PaidTransactionID;
                product.receipt = s_PaidReceipt;
                s_PaidTransactionID = null;
                s_PaidReceipt = null;
                // The PurchaseProcessingResult the listener returns is ignored; Unity IAP keeps a
                // transaction pending until Complete is returned or the purchase is confirmed.
                s_Listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }

        private class ExtensionProvider : IExtensionProvider
        {
            // Neither the Apple nor the Unity Channel store is this Android player's.
            public T GetExtension<T>()
            {
                return default(T);
            }
        }
    }
}
