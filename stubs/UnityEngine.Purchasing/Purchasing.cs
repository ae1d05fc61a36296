// Stand-in for Unity IAP (UnityEngine.Purchasing, IStoreListener API): the store initializes with the builder's products and declines every purchase; only a test's ApprovePurchaseForTest completes one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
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
        Unknown,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown,
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);

        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    /// <summary>
    /// Has only products and InitiatePurchase in this stub; Unity IAP's IStoreController also
    /// offers ConfirmPendingPurchase.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }

    /// <summary>
    /// Has no members in this stub, unlike Unity IAP, where GetExtension gives the store-specific
    /// extensions.
    /// </summary>
    public interface IExtensionProvider
    {
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// Both module arguments are ignored here; in Unity IAP the modules decide which stores the
        /// builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }

        public string storeSpecificId { get; }

        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }

        public string localizedPriceString { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; }

        /// <summary>
        /// Always true in this stub, whereas in Unity IAP it depends on whether the store reported
        /// the product as available.
        /// </summary>
        public bool availableToPurchase
        {
            get { return true; }
        }
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product WithID(string id)
        {
            foreach (Product p in products)
            {
                if (p.definition.id == id) return p;
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        private static StoreController controller;

        // Answers OnInitialized on the next frame, with a controller holding the builder's products.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition d in builder.products)
            {
                // No store here to tell a price.
                products.Add(new Product(d, new ProductMetadata("N/A")));
            }
            StoreController c = new StoreController(listener, new ProductCollection(products.ToArray()));
            EventExecutor.ExecuteInUpdate(() =>
            {
                if (initFailure.HasValue)
                {
                    InitializationFailureReason reason = initFailure.Value;
                    initFailure = null;
                    listener.OnInitializeFailed(reason);
                    return;
                }
                controller = c;
                listener.OnInitialized(c, c);
            });
        }

        private static InitializationFailureReason? initFailure;

        // Test hook (not Unity API, nothing in the game calls it): the pending (or next) initialization answers
        // OnInitializeFailed(reason) instead of OnInitialized, as a device without billing would.
        public static void FailInitializationForTest(InitializationFailureReason reason)
        {
            initFailure = reason;
        }

        // Test hook (not Unity API, nothing in the game calls it): the store reports the product as paid, at once, through
        // the listener's ProcessPurchase; a pending decline of that product is dropped. False when the store is not
        // initialized or does not know the product.
        public static bool ApprovePurchaseForTest(string productId)
        {
            return controller != null && controller.Approve(productId);
        }

        private sealed class StoreController : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;
            private readonly HashSet<Product> pending = new HashSet<Product>();

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            // Every purchase is declined: OnPurchaseFailed(product, UserCancelled) on the next frame.
            public void InitiatePurchase(Product product)
            {
                if (product == null) return;
                pending.Add(product);
                EventExecutor.ExecuteInUpdate(() =>
                {
                    if (pending.Remove(product)) listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                });
            }

            public bool Approve(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null) return false;
                pending.Remove(product);
                // The Complete or Pending that the listener returns is ignored here. In Unity IAP,
                // Pending keeps the transaction open until the game confirms it.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
                return true;
            }
        }
    }
}
