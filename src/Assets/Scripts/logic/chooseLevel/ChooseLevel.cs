/*
 * Drives the level-selection screen. The constructor shows the ChooseLevel view, builds the
 * StagesPane, InfoBar and ItemBar helpers, wires the back button, and starts loading the level ad
 * placements and the banner. onExit reverses each of these, so it must follow every construction.
 * The rewarded-video flow works like this: a button click subscribes reward and closed handlers,
 * shows the video and disables navigation. A reward adds leaves and saves them. Closing the video
 * unsubscribes the handlers, refreshes the ad button and re-enables navigation one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BBGamelib;
using VALVIDOR.Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.gui.chooseLevel;
using valvidor.piggy.carrot.logic.data;
using VALVIDOR.RPG.Utils;
using TMPro;
using VALVIDOR.Ads2;
using valvidor.piggy.carrot.logic.store;

namespace valvidor.piggy.carrot.logic.chooseLevel
{
	public class ChooseLevel : CCLayer
	{
		private StagesPane _stagesPane;
		private InfoBar _infoBar;
		private ItemBar _itemBar;

		/// <summary>
		/// True while a one-second recheck of the ad button is pending, so at most one recheck is
		/// queued at a time.
		/// </summary>
		private bool _isCheckingAd;
        public ChooseLevel ()
		{
            var gui = AppDelegate.appDelegate.gui;
			var view = gui.ChooseLevel;
			view.gameObject.SetActive (true);
			view.closeLevelsDialog ();
			view.btnBack.onClick.AddListener (goHome);

			// Clears any queued Show/Hide triggers before forcing the default state, so a trigger
			// left over from an earlier visit cannot fire now.
			view.animator.ResetTrigger ("HideUI");
			view.animator.ResetTrigger ("ShowUI");
			view.animator.Play ("ChooseLevelDefault");

			_stagesPane = new StagesPane ();
			_infoBar = new InfoBar ();
			_itemBar = new ItemBar ();
        		// Sets the ad button's first state from the current video availability.
        		updateLeafAdButton();
            
            // Opens the loading view after 1 s. onOpenEvent is assigned in the same frame, so the
            // delayed open sees the rate-alert handler.
            UtilsAsyn.ExecuteAfterSeconds (1f, gui.Loading.open);
            Sounds.PlayBgmHome ();

            gui.Loading.onOpenEvent = AppDelegate.appDelegate.openRateAlert;
            // Subscribes before loading, so each availability change of the video placement
            // refreshes the ad button.
            AdsManager.Instance.subscribePlacementChangedEvent("video_levels", onVideoChanged);
            AdsManager.Instance.loadPlacement("video_levels");
            AdsManager.Instance.loadPlacement("interstitial_levels");
            AdsManager.Instance.showBanner("banner_levels");
		}
			
		public override void onExit ()
		{
			CCDebug.Log ("[ChooseLevel onExit]");
			base.onExit ();
			
			// Each helper removes its own listeners and observers; without these calls they would
			// keep reacting after the screen is gone.
			_stagesPane.cleanup ();
			_infoBar.cleanup ();
			_itemBar.cleanup ();

			var gui = AppDelegate.appDelegate.gui;


			gui.ChooseLevel.btnBack.onClick.RemoveListener (goHome);
            // Removes the listener that updateLeafAdButton added to the ad button.
            gui.ChooseLevel.btnAd.onClick.RemoveListener(onLeafAdBtn);
            gui.ChooseLevel.gameObject.SetActive(false);

            AdsManager.Instance.unsubscribePlacementChangedEvent("video_levels", onVideoChanged);
            AdsManager.Instance.stopPlacement("banner_levels");
            AdsManager.Instance.stopPlacement("video_levels");
            AdsManager.Instance.stopPlacement("interstitial_levels");
		}
		
		private void goHome ()
		{
            var gui = AppDelegate.appDelegate.gui;
            gui.Loading.gameObject.SetActive(true);
			// Defers the switch to the Home scene until the loading view has finished closing.
			gui.Loading.onCloseEvent = () => {
				CCDirector.sharedDirector.presentScene (SceneUtils.Scene (new valvidor.piggy.carrot.logic.home.Home (true)));
			};
			gui.Loading.close();
		}

        void onVideoChanged(AdPlacementChangedEventArgs args)
        {
            CCDebug.Log("[ChooseLevel onAdChanged] placement={0}", args.placementId);
            updateLeafAdButton();
        }
        
         void updateLeafAdButton()
        {
            var gui = AppDelegate.appDelegate.gui;
            var view = gui.ChooseLevel;
            // Removing the listener first keeps repeated refreshes from stacking handlers.
            view.btnAd.onClick.RemoveListener(onLeafAdBtn);
            if (GameConst.HasIap)
            {
                view.btnAd.gameObject.SetActive(true);
                // The button is clickable only when a video is ready for the placement, and its
                // shake animation follows that state.
                view.btnAd.interactable = UtilsGame.HasVideoAds("video_levels");
                view.btnAd.onClick.RemoveListener(onLeafAdBtn);
                view.btnAd.onClick.AddListener(onLeafAdBtn);
                view.btnAdAnimator.SetBool("Shaking", view.btnAd.interactable); 
            } else
            {
                view.btnAd.gameObject.SetActive(false);
            }

            // Polls while no video is ready. Each second it re-runs this method until the button
            // becomes interactable or the layer stops running.
            if (!view.btnAd.interactable && isRunning && !_isCheckingAd)
            {
                _isCheckingAd = true;
                UtilsAsyn.ExecuteAfterSeconds(1f, () => {
                    // Once the layer has exited, the poll stops without clearing the flag.
                    if (!isRunning)
                          return;
                    _isCheckingAd = false;
                    updateLeafAdButton();
                });
            }

        }
        void onLeafAdBtn()
        {
            CCDebug.Log("[ChooseLevel onLeafAdBtn]");
            // These subscriptions are made on each click and are removed again in onVideoClosed.
            AdsManager.Instance.subscribePlacementVideoRewardedEvent("video_levels", onVideoReward);
            AdsManager.Instance.subscribePlacementVideoClosedEvent("video_levels", onVideoClosed);
            UtilsGame.ShowVideo("video_levels");
            var gui = AppDelegate.appDelegate.gui;
            // Navigation stays disabled while the video plays; onVideoClosedAsyn turns it back on.
            gui.ChooseLevel.btnBack.interactable = false;
            gui.ChooseLevel.infoBar.barLeafButton.interactable = false;
            gui.ChooseLevel.infoBar.barEnergyButton.interactable = false;
        }

        void onVideoReward(AdPlacementRewardedEventArgs args)
        {
            CCDebug.Log("[ChooseLevel onVideoReward]");
            Save.Instance.lastLeafAdTime = DateTime.UtcNow;
            // Grants at least one leaf. A reward amount of 0 gives 1, and an amount of 3 gives 3.
            Save.Instance.leafNum += (int)Math.Max(1, args.rewardAmount);
            Save.Instance.writeSave();
            // InfoBar observes "LeavesChanged" and redraws the leaf count when this is posted.
            NSNotificationCenter.defaultCenter.postNotification("LeavesChanged", this, null);
            GotItemsController.AddGotItem(GotItemsController.kPopItemType.leaves, (int)Math.Max(1, args.rewardAmount));
        }

        void onVideoClosed(AdPlacementEventArgs args)
        {
            CCDebug.Log("[ChooseLevel onVideoClosed]");
            // The coroutine runs on the AppDelegate component, which re-enables the buttons one
            // frame later.
            AppDelegate.appDelegate.StartCoroutine(onVideoClosedAsyn());
            AdsManager.Instance.unsubscribePlacementVideoRewardedEvent("video_levels", onVideoReward);
            AdsManager.Instance.unsubscribePlacementVideoClosedEvent("video_levels", onVideoClosed);
            updateLeafAdButton();
            
        }

        IEnumerator onVideoClosedAsyn()
        {
            // Yielding a plain value makes Unity wait one frame before resuming.
            yield return 1;
            var gui = AppDelegate.appDelegate.gui;
            gui.ChooseLevel.btnBack.interactable = true;
            gui.ChooseLevel.infoBar.barLeafButton.interactable = true;
            gui.ChooseLevel.infoBar.barEnergyButton.interactable = true;
        }
    }
}
