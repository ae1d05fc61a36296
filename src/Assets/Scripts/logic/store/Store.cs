/*
 * Static entry point over one store session and one store UI. Initialize builds both the first
 * time it runs, registering six product ids and two result callbacks, then asks the session to
 * initialize; that call does nothing when the session is already initialized or waiting for a
 * result. A purchase starts in BuyProductID, which ignores the request while another purchase is
 * pending. Results come back through onPurchaseComplete or onPurchaseFailed, which credit the save
 * data, refresh the store screens and show or hide the global processing overlay. Every member
 * except ui reads _session directly, so Initialize must run before them.
 */
using valvidor.piggy.carrot.logic.data;
using BBGamelib;
using VALVIDOR.Ads2;
using valvidor.piggy.carrot.gui.store;
using valvidor.piggy.carrot.gui;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using TMPro;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.logic.store
{
    public class Store
    {
        /// <summary>
        /// Created once by Initialize and shared by all callers; null until then.
        /// </summary>
        private static StoreUI _ui;

        /// <summary>
        /// Created once by Initialize with the product list and callbacks below; later calls only
        /// retry its initialization.
        /// </summary>
        private static StoreSession _session;

        public static void Initialize()
        {
            if (_ui == null)
            {
                _ui = new StoreUI();
            }
            if (_session == null)
            {
                // Only ids in this list are registered with the purchasing system, so any product
                // that onPurchaseComplete credits must also appear here.
                string[] productIds = new string[]
                {
                    Config.StoreLeaves10.id,
                    Config.StoreLeaves50.id,
                    Config.StoreLeaves100.id,
                    Config.StoreLeaves200.id,
                    Config.StoreLeaves250.id,
                    Config.StoreEnergysSpbId
                };
                // The session constructor already starts initialization, so the initialize call
                // that follows is a no-op on this first pass; on later calls after a failure it
                // starts a new attempt.
                _session = new StoreSession(productIds,
                    onPurchaseComplete,
                    onPurchaseFailed);
            }
            _session.initialize();
        }

        /// <summary>
        /// True once the session holds both a store controller and an extension provider.
        /// </summary>
        public static bool IsInitialized()
        {
            return (_session.isInitialized());
        }

        /// <summary>
        /// Null while initialization is pending or after it succeeds; holds the failure reason text
        /// after a failed attempt.
        /// </summary>
        public static string LastInitializationFailureString
        {
            get { return (_session.lastInitializationFailureString); }
        }

        public static StoreUI ui
        {
            get
            {
                return (_ui);
            }
        }

        public static Product GetProduct(string productId)
        {
            return (_session.getProduct(productId));
        }

        public static void BuyProductID(string productId)
        {
            // Allows one purchase at a time: a request made while an earlier one still waits for
            // its result is dropped.
            if (_session.hasBuyingProducts())
            {
                return;
            }
            Product product = _session.getProduct(productId);
            if(null==product)
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, not found");
            }
            else
            if(!product.availableToPurchase)
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, not available for purchase");
            }
            // buyProduct checks initialization, null and availability again, and records and
            // starts the purchase only when all of them pass.
            _session.buyProduct(product);
            // Turns on the processing overlay when buyProduct added the product to the pending
            // list.
            checkHasBuying();
        }

        /// <summary>
        /// Called by the session's ProcessPurchase after the product has left the pending list.
        /// Sets hasPaidAction for any completed purchase, even one with an unrecognized id. Each
        /// leaf pack adds its configured count to leafNum; for example, a pack count of 50 raises a
        /// leafNum of 20 to 70.
        /// </summary>
        private static void onPurchaseComplete(PurchaseEventArgs args)
        {
            Debug.Log(string.Format("onPurchaseComplete: Product: '{0}'", args.purchasedProduct.definition.id));
            Save.Instance.hasPaidAction = true;
            if (args.purchasedProduct.definition.id == Config.StoreLeaves10.id)
            {
                GotItemsController.AddGotItem(GotItemsController.kPopItemType.leaves, Config.StoreLeaves10.num);
                Save.Instance.leafNum += Config.StoreLeaves10.num;
            } 
            else
            if (args.purchasedProduct.definition.id == Config.StoreLeaves50.id)
            {
                GotItemsController.AddGotItem(GotItemsController.kPopItemType.leaves, Config.StoreLeaves50.num);
                Save.Instance.leafNum += Config.StoreLeaves50.num;
            } 
            else
            if (args.purchasedProduct.definition.id == Config.StoreLeaves100.id)
            {
                GotItemsController.AddGotItem(GotItemsController.kPopItemType.leaves, Config.StoreLeaves100.num);
                Save.Instance.leafNum += Config.StoreLeaves100.num;
            } 
            else
            if (args.purchasedProduct.definition.id == Config.StoreLeaves200.id)
            {
                GotItemsController.AddGotItem(GotItemsController.kPopItemType.leaves, Config.StoreLeaves200.num);
                Save.Instance.leafNum += Config.StoreLeaves200.num;
            } 
            else
            if (args.purchasedProduct.definition.id == Config.StoreLeaves250.id)
            {
                GotItemsController.AddGotItem(GotItemsController.kPopItemType.leaves, Config.StoreLeaves250.num);
                Save.Instance.leafNum += Config.StoreLeaves250.num;
            } 
            else
            if (args.purchasedProduct.definition.id == Config.StoreEnergysSpbId)
            {
                // The bundle marks itself sold out, turns on unlimited energy and adds the same
                // bundle count to each of the four power-up totals.
                GotItemsController.AddGotItem(GotItemsController.kPopItemType.powerups, Config.StoreEnergysSpbNum);  
                Save.Instance.isSuperiorBundleSold = true;
                Save.Instance.isUnlimitedEnergy = true;
                Save.Instance.itemFireballNum += Config.StoreEnergysSpbNum;
                Save.Instance.itemWoodNum += Config.StoreEnergysSpbNum;
                Save.Instance.itemShieldNum += Config.StoreEnergysSpbNum;
                Save.Instance.itemFrostNum += Config.StoreEnergysSpbNum;
                // Refreshes the energy dialog so it switches to its sold-out state.
                _ui.storeUIEnergys.updateContent();
                NSNotificationCenter.defaultCenter.postNotification("PowerupChanged", _session);
            }
            else
            {
                Debug.Log(string.Format("onPurchaseComplete: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }
            // Hides the overlay unless another purchase is still pending, then saves.
            // LeavesChanged is posted for every completed purchase, including the bundle.
            checkHasBuying();
            Save.Instance.writeSave();
            _ui.storeUIPowerupsAndLeaves.updateItembars();
            _ui.storeUIPowerupsAndLeaves.updatePowerups();
         
            NSNotificationCenter.defaultCenter.postNotification("LeavesChanged", _session);
        }

        /// <summary>
        /// The session has already removed the product from the pending list, so this only
        /// refreshes the overlay.
        /// </summary>
        private static void onPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            checkHasBuying();
        }

        private static void checkHasBuying()
        {
            // The overlay stays visible exactly as long as the session reports a purchase in
            // flight.
            AppDelegate.appDelegate.gui.Processing.SetActive(_session.hasBuyingProducts());
        }
    }
}
