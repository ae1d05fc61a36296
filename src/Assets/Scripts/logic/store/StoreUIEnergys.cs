/*
 * Drives the energy store dialog. start shows the store and wires the close button, then fills the
 * dialog at once if the store is initialized; otherwise it shows a loading state and polls every
 * second until initialization succeeds or fails. updateContent fills labels and buttons from
 * Config and the save data, either in a sold-out state or with live prices and click handlers.
 * Three buying paths exist: the bundle through Store.BuyProductID, paid energy that costs leaves,
 * and free energy earned by a rewarded video. Each path updates Save and posts change
 * notifications.
 */
using System.Collections;
using System.Collections.Generic;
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
    public class StoreUIEnergys
    {
        private readonly GUIStore _gui;

        private readonly GUIStoreEnergyDialog _content;

        public StoreUIEnergys()
        {
            _gui = AppDelegate.appDelegate.gui.Store;
            _content = AppDelegate.appDelegate.gui.Store.EnergyDialog;
        }

        public void start()
        {
            // Starts initialization before openContent checks it, so the loading path usually
            // finds an attempt already pending.
            Store.Initialize();
            _gui.gameObject.SetActive(true);
            _gui.Animator.Play("StoreEnergyOpening");
            // Added on every start and removed in onBtnClose; this pairing keeps a single close
            // handler per opening.
            _content.BtnClose.onClick.AddListener(onBtnClose);
            openContent();
        }

        private void openContent()
        {
            if (!Store.IsInitialized())
            {
                _content.Processing.Processing.gameObject.SetActive(true);
                _content.Processing.Message.gameObject.SetActive(false);
                _gui.Animator.SetTrigger("GoEnergyLoading");
                Store.Initialize();
                // The coroutine runs on the store GUI object, so it stops if that object is
                // deactivated.
                _gui.StartCoroutine(updateInitializeState());
            }
            else
            {
                updateContent();
                _gui.Animator.SetTrigger("GoEnergyDialog");
            }
        }

        private IEnumerator updateInitializeState()
        {
            // Polls once a second; it ends on success or as soon as a failure string appears.
            while (false == Store.IsInitialized() && null == Store.LastInitializationFailureString)
            {
                yield return new WaitForSeconds(1f);
            }
            if (null != Store.LastInitializationFailureString)
            {
                _content.Processing.Message.text = Store.LastInitializationFailureString;
                _content.Processing.Processing.gameObject.SetActive(false);
                _content.Processing.Message.gameObject.SetActive(true);
            }
            else
            {
                // Fills and shows the dialog only while the animator's base layer is still in the
                // GoEnergyLoading state.
                if (_gui.Animator.GetCurrentAnimatorStateInfo(0).IsName("GoEnergyLoading"))
                {
                    updateContent();
                    _gui.Animator.SetTrigger("GoEnergyDialog");
                }
            }
            // This final yield only ends the coroutine.
            yield return null;
        }

        public void updateContent()
        {
            // The sold-out branch reads no product, so it also works when the store is not
            // initialized. It leaves every buy button disabled, including the paid and free energy
            // buttons.
            if (Save.Instance.isSuperiorBundleSold)
            {
                _content.BuyEnergy.SpbPrice.text = "Sold out";
                _content.BuyEnergy.SpbFireballNum.text = Config.StoreEnergysSpbNum.ToString();
                _content.BuyEnergy.SpbWoodNum.text = Config.StoreEnergysSpbNum.ToString();
                _content.BuyEnergy.SpbShieldNum.text = Config.StoreEnergysSpbNum.ToString();
                _content.BuyEnergy.SpbFrostNum.text = Config.StoreEnergysSpbNum.ToString();
                _content.BuyEnergy.ItemFree.Num.text = Config.StoreEnergysFreeNum.ToString();
                _content.BuyEnergy.ItemPaid.Num.text = Config.StoreEnergysPaidNum.ToString();
                _content.BuyEnergy.ItemPaid.BtnBuy.button.interactable = false;
                _content.BuyEnergy.ItemPaid.BtnCard.button.interactable = false;
                _content.BuyEnergy.ItemFree.BtnBuy.button.interactable = false;
                _content.BuyEnergy.ItemFree.BtnCard.button.interactable = false;
                _content.BuyEnergy.ItemFree.toggleAd.isOn = true;
                _content.BuyEnergy.SpbButton.button.interactable = false;
            }
            else
            {
                if (!Store.IsInitialized())
                {
                    // Without an initialized store the bundle price can't be read, so the labels
                    // and handlers are left as they were.
                    return;
                }
                // Shows the store's localized price string for the bundle.
                _content.BuyEnergy.SpbPrice.text = Store.GetProduct(Config.StoreEnergysSpbId).metadata.localizedPriceString;
                _content.BuyEnergy.SpbFireballNum.text = Config.StoreEnergysSpbNum.ToString();
                _content.BuyEnergy.SpbWoodNum.text = Config.StoreEnergysSpbNum.ToString();
                _content.BuyEnergy.SpbShieldNum.text = Config.StoreEnergysSpbNum.ToString();
                _content.BuyEnergy.SpbFrostNum.text = Config.StoreEnergysSpbNum.ToString();
                _content.BuyEnergy.ItemFree.Num.text = Config.StoreEnergysFreeNum.ToString();
                _content.BuyEnergy.ItemPaid.Num.text = Config.StoreEnergysPaidNum.ToString();
                _content.BuyEnergy.ItemPaid.Price.text = Config.StoreEnergysPaidPrice.ToString();
                _content.BuyEnergy.ItemPaid.BtnBuy.onClickCall = onPaid;
                _content.BuyEnergy.ItemPaid.BtnCard.onClickCall = onPaid;
                _content.BuyEnergy.SpbButton.onClickCall = onSpbClick;
                // With no rewarded video available, the free buttons get no handler and the ad
                // toggle is switched on.
                if (!UtilsGame.HasVideoAds("video_levels"))
                {
                    _content.BuyEnergy.ItemFree.toggleAd.isOn = true;
                    _content.BuyEnergy.ItemFree.BtnBuy.onClickCall = null;
                    _content.BuyEnergy.ItemFree.BtnCard.onClickCall = null;
                }
                else
                {
                    _content.BuyEnergy.ItemFree.toggleAd.isOn = false;
                    _content.BuyEnergy.ItemFree.BtnBuy.onClickCall = onFree;
                    _content.BuyEnergy.ItemFree.BtnCard.onClickCall = onFree;
                }
            }
        }

        public void onBtnClose()
        {
            _gui.Animator.Play("StoreClose");
            // Resets every animator trigger so that a trigger set during this opening, such as
            // GoEnergyDialog, does not fire on the next opening.
            for (int i = 0; i < _gui.Animator.parameters.Length; i++)
            {
                _gui.Animator.ResetTrigger(_gui.Animator.parameters[i].name);
            }
            _content.BtnClose.onClick.RemoveListener(onBtnClose);
            NSNotificationCenter.defaultCenter.postNotification(StoreUI.OnClose, this);
        }

        private void onSpbClick(GUIButtonScript btn)
        {
            Store.BuyProductID(Config.StoreEnergysSpbId);
        }

        /// <summary>
        /// Does nothing when energy is unlimited. With enough leaves it trades the configured leaf
        /// price for energy; for example, a price of 10 with 25 leaves leaves 15. With too few
        /// leaves it opens the leaves store instead.
        /// </summary>
        private void onPaid(GUIButtonScript btn)
        {
            if (false == Save.Instance.isUnlimitedEnergy)
            {
                if (Save.Instance.leafNum >= Config.StoreEnergysPaidPrice)
                {
                    Save.Instance.energyNum += Config.StoreEnergysPaidNum;
                    Save.Instance.leafNum -= Config.StoreEnergysPaidPrice;
                    Save.Instance.writeSave();
                    GotItemsController.AddGotItem(GotItemsController.kPopItemType.energy, Config.StoreEnergysPaidNum);
                    NSNotificationCenter.defaultCenter.postNotification("LeavesChanged", this);
                    NSNotificationCenter.defaultCenter.postNotification("EnergyChanged", this);
                    onBtnClose();
                }
                else
                {
                    Store.ui.storeUIPowerupsAndLeaves.startWithLeaves();
                }
            }
        }

        private void onFree(GUIButtonScript btn)
        {
            // Both handlers are subscribed before the video is shown so that the reward event is
            // not missed.
            AdsManager.Instance.subscribePlacementVideoRewardedEvent("video_levels", onVideoReward);
            AdsManager.Instance.subscribePlacementVideoClosedEvent("video_levels", onVideoClosed);
            UtilsGame.ShowVideo("video_levels");
        }

        /// <summary>
        /// Records the reward time, credits the free energy amount, saves, and refreshes the
        /// dialog.
        /// </summary>
        void onVideoReward(AdPlacementRewardedEventArgs args){
            Save.Instance.lastEnergyAdTime = System.DateTime.UtcNow;
            Save.Instance.energyNum +=  Config.StoreEnergysFreeNum;
            Save.Instance.writeSave();
            updateContent();
            NSNotificationCenter.defaultCenter.postNotification("EnergyChanged", this);
        }
        /// <summary>
        /// Unsubscribes both handlers when the video closes, so a later video on this placement
        /// does not credit energy through this dialog.
        /// </summary>
        void onVideoClosed(AdPlacementEventArgs args){
            AdsManager.Instance.unsubscribePlacementVideoRewardedEvent("video_levels", onVideoReward);
            AdsManager.Instance.unsubscribePlacementVideoClosedEvent("video_levels", onVideoClosed);
        }
    }
}
