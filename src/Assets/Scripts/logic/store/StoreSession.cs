/*
 * Implements the Unity IAP store listener for the game. It registers the given ids as consumable
 * products, tracks whether initialization is pending, succeeded or failed, and starts purchases.
 * Purchase results are passed on to the two callbacks supplied at construction. A linked list of
 * products waiting for a result answers hasBuyingProducts. buyProduct adds to that list, and
 * ProcessPurchase and OnPurchaseFailed remove from it before they invoke their callback. The
 * controller and extension provider are static, so once one instance is initialized, every
 * instance reports itself initialized.
 */
using BBGamelib;
using valvidor.piggy.carrot.logic.data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace valvidor.piggy.carrot.logic.store
{
    public class StoreSession: IStoreListener
    {
        private readonly string[] _productIds ;

        /// <summary>
        /// Set while UnityPurchasing.Initialize is waiting for its callback, so a second request
        /// does not start a parallel initialization.
        /// </summary>
        private bool _initializing;

        /// <summary>
        /// Null means no failure since the last attempt began; pollers use a non-null value as the
        /// signal to stop waiting.
        /// </summary>
        private string _lastInitializationFailureString;

        private static IStoreController    _StoreController;

        private static IExtensionProvider  _StoreExtensionProvider;

        private UnityAction<PurchaseEventArgs> _onPurchaseComplete;

        private UnityAction<Product, PurchaseFailureReason> _onPurchaseFailed;

        /// <summary>
        /// Products whose purchase has started but whose result has not yet arrived; the head is
        /// null when the list is empty.
        /// </summary>
        private utList<Product> _buyingProducts;

        public StoreSession(string[] productIds,
                            UnityAction<PurchaseEventArgs> onPurchaseComplete,
                            UnityAction<Product, PurchaseFailureReason> onPurchaseFailed)
        {
            _productIds = productIds;
            _onPurchaseComplete = onPurchaseComplete;
            _onPurchaseFailed = onPurchaseFailed;
            _initializing = false;
            _lastInitializationFailureString = null;
            _buyingProducts = new utList<Product>();
            initialize();
        }

        public void initialize()
        {
            if (isInitialized())
            {
                return;
            }
            if(_initializing)
            {
                return;
            }
            // Clears the previous failure so a caller polling the failure string waits for the
            // outcome of this new attempt.
            _lastInitializationFailureString = null;

            _initializing = true;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            for (int i = 0; i < _productIds.Length; i++)
            {
                // Every id is registered as Consumable, so the store lets the same product be
                // bought again.
                builder.AddProduct(_productIds[i], ProductType.Consumable);
            }
        
            // Runs asynchronously; the outcome arrives later through OnInitialized or
            // OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public bool isInitialized()
        {
            return (_StoreController != null && _StoreExtensionProvider != null);
        }


        public string lastInitializationFailureString
        {
            get
            {
                return (_lastInitializationFailureString);
            }
        }

        public Product getProduct(string productId)
        {
            // Returns null before initialization completes.
            if (isInitialized())
            {
                return _StoreController.products.WithID(productId);
            }
            return null;
        }

        public void buyProduct(Product product)
        {
            if (isInitialized())
            {
                if (null != product)
                {
                    if (product.availableToPurchase)
                    {
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                        // Recorded before InitiatePurchase so that hasBuyingProducts is already
                        // true when Store.checkHasBuying runs right after this call.
                        _buyingProducts.DL_APPEND(product);
                        _StoreController.InitiatePurchase(product);
                    }
                }
            }
            else
            {
                Debug.Log("BuyProduct FAIL. Not initialized.");
            }
        }

        public bool hasBuyingProducts()
        {
            return (null != _buyingProducts.head);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        { 
            Debug.Log("OnInitialized: PASS");
            _initializing = false;
            _lastInitializationFailureString = null;
            _StoreController = controller;
            _StoreExtensionProvider = extensions;
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {
            _initializing = false;
            _lastInitializationFailureString = error.ToString();
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // Removed before the callback so that checkHasBuying inside it sees the updated list.
            // Returning Complete tells the purchasing system the purchase has been fully
            // processed.
            _buyingProducts.DL_DELETE(args.purchasedProduct);
            _onPurchaseComplete.Invoke(args);
            return (PurchaseProcessingResult.Complete);
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));
            // Removed before the callback so the failure handler can hide the processing overlay.
            _buyingProducts.DL_DELETE(product);
            _onPurchaseFailed.Invoke(product, failureReason);
        }
    }
}
