// Stands in for the app-store billing service (Unity IAP, UnityEngine.Purchasing). It always answers unpaid: every purchase
// attempt fails as declined and a restore restores nothing. Only a test's own call (Host.MarkProductBought) marks a product
// bought; a restore then hands that product back to the app.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IPurchasingModule
    {
    }

    public interface IStoreExtension
    {
    }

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
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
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
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored in this stub, while Unity IAP's builder uses them to pick the
        /// store it talks to.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string price)
        {
            localizedPriceString = price;
        }

        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(UnityPurchasing.Price);
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Always true here, while Unity IAP reports whether the store actually offers the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
    }

    public class ProductCollection
    {
        readonly List<Product> list = new List<Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (ProductDefinition d in definitions)
                if (WithID(d.id) == null)
                    list.Add(new Product(d));
        }

        public Product[] all { get { return list.ToArray(); } }

        public Product WithID(string id)
        {
            foreach (Product p in list)
                if (p.definition.id == id)
                    return p;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        // The one price the stand-in store lists every product at.
        internal const string Price = "$2.99";

        internal static readonly HashSet<string> bought = new HashSet<string>();

        static BillingCallbacks callbacks;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, new ProductCollection(builder.products));
            // Initialization always succeeds, so OnInitializeFailed is never called, while the
            // real service can fail, for instance when store access is unavailable.
            Later(() => listener.OnInitialized(store, store));
        }

        // The service answers on a later frame, as the store's own callbacks do.
        static void Later(Action answer)
        {
            if (callbacks == null)
            {
                var go = new GameObject("IAPUtil");
                Object.DontDestroyOnLoad(go);
                callbacks = go.AddComponent<BillingCallbacks>();
            }
            callbacks.pending.Enqueue(answer);
        }

        class BillingCallbacks : MonoBehaviour
        {
            internal readonly Queue<Action> pending = new Queue<Action>();

            void Update()
            {
                while (pending.Count > 0)
                    pending.Dequeue()();
            }
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                // No purchase dialog opens and ProcessPurchase is never reached from here, unlike
                // Unity IAP. An id not in the collection gives a null product with
                // ProductUnavailable.
                Later(() => listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Later(() =>
                {
                    // Each bought product goes to ProcessPurchase and the result is ignored, so
                    // Pending keeps no transaction open as it does in Unity IAP.
                    foreach (Product p in products.all)
                        if (bought.Contains(p.definition.id))
                            listener.ProcessPurchase(new PurchaseEventArgs(p));
                    // The callback gets true every time, while Unity IAP passes false when a
                    // restore fails.
                    if (callback != null)
                        callback(true);
                });
            }
        }
    }
}

namespace UnityEngine
{
    public static partial class Host
    {
        // A test's own purchase: the billing stand-in reports the product as bought from now on.
        public static void MarkProductBought(string productId)
        {
            Purchasing.UnityPurchasing.bought.Add(productId);
        }

        internal static void ResetBilling()
        {
            Purchasing.UnityPurchasing.bought.Clear();
        }
    }
}
