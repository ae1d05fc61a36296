using System;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_ANDROID || UNITY_IOS
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.gui.playing;
using valvidor.piggy.carrot.logic.data;
using BBGamelib;
using VALVIDOR.Ads2;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PPopGamewin {
        public PPopGamewin() {
            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            playing.popWin.btnBack.onClick.AddListener(PMain.Exit);
            playing.popWin.btnRestart.onClick.AddListener(PMain.Restart);
            playing.popWin.btnNext.onClick.AddListener(PMain.NextLevel);
        }
        
        public void cleanup() {
            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            if (playing.popWin.gameObject.activeSelf) {
                playing.popWin.animator.Play("WinClose");
            }
            playing.popWin.btnBack.onClick.RemoveListener(PMain.Exit);
            playing.popWin.btnRestart.onClick.RemoveListener(PMain.Restart);
            playing.popWin.btnNext.onClick.RemoveListener(PMain.NextLevel);
            playing.popWin.btnAd.onClick.RemoveListener(onLeafAdBtn);
        }
        
        public void open(int starNum) {
            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            playing.popWin.gameObject.SetActive(true);
            playing.popWin.open(starNum);
            
            if (starNum >= 3) {
                playing.popWin.hasBonus = GameConst.HasIap;
            }
            
            playing.popWin.hasAd = GameConst.HasIap && AdsManager.Instance.isPlacementReady("video_game");
            if (playing.popWin.hasAd) {
                playing.popWin.btnAd.interactable = UtilsGame.HasVideoAds( "video_game" );
                
                playing.popWin.btnAd.onClick.RemoveListener(onLeafAdBtn);
                playing.popWin.btnAd.onClick.AddListener(onLeafAdBtn);
                
                playing.popWin.onStarsAnimeEnd = delegate() {
                    UtilsGame.GetBonus(PMain.Shared.map.level);
                    
                    playing.popWin.btnAdAnimator.SetBool("Shaking", playing.popWin.btnAd.interactable);
                };
            }
            else {
                playing.popWin.onStarsAnimeEnd = delegate() {
                    UtilsGame.GetBonus(PMain.Shared.map.level);
                };
            }
            
            Analytics.LogGameWin(PMain.Shared.map.level, starNum);
        }


        #region Ads
        void onLeafAdBtn () {
            CCDebug.Log( "[ChooseLevel onLeafAdBtn]" );
            AdsManager.Instance.subscribePlacementVideoRewardedEvent("video_game", onVideoReward);
            AdsManager.Instance.subscribePlacementVideoClosedEvent("video_game", onVideoClosed);
   
            UtilsGame.ShowVideo( "video_game" );
        }
        void onVideoReward (AdPlacementRewardedEventArgs args) {
            CCDebug.Log( "[ChooseLevel onVideoReward]" );
            Save.Instance.lastLeafAdTime = DateTime.UtcNow;
            Save.Instance.leafNum += (int)Math.Max(1, args.rewardAmount);
            Save.Instance.writeSave();
            NSNotificationCenter.defaultCenter.postNotification("LeavesChanged", this, null);
            
            GotItemsController.AddGotItem(GotItemsController.kPopItemType.leaves, (int)Math.Max(1, args.rewardAmount));
            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            playing.popWin.btnAd.interactable = UtilsGame.HasVideoAds("video_game");
        }
        void onVideoClosed (AdPlacementEventArgs args) {
            AdsManager.Instance.unsubscribePlacementVideoRewardedEvent("video_game", onVideoReward);
            AdsManager.Instance.unsubscribePlacementVideoClosedEvent("video_game", onVideoClosed);
        }
        #endregion
    }
}
#endif
