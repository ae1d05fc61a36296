using System;
using UnityEngine;
using UnityEngine.UI;

using BBGamelib;
using VALVIDOR.Ads2;

#if UNITY_ANDROID || UNITY_IOS
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.gui.playing;
using valvidor.piggy.carrot.logic.data;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PPopPause
    {
        private static bool IsHomeAdAdded = false;

        public PPopPause() {
            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            playing.popPause.btnResume.onClick.AddListener(onResume);
            playing.popPause.btnClose.onClick.AddListener(onResume);
            playing.popPause.btnMusic.onValueChanged.AddListener(onMusic);
            playing.popPause.btnBack.onClick.AddListener(onExit);
            playing.popPause.btnRestart.onClick.AddListener(onRestart);
        }

        public void cleanup() {
            AdsManager.Instance.hideBanner();

            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            playing.popPause.animator.Play("PauseClose");
            playing.popPause.btnResume.onClick.RemoveListener(onResume);
            playing.popPause.btnClose.onClick.RemoveListener(onResume);
            playing.popPause.btnMusic.onValueChanged.RemoveListener(onMusic);
            playing.popPause.btnBack.onClick.RemoveListener(onExit);
            playing.popPause.btnRestart.onClick.RemoveListener(onRestart);
            playing.popPause.btnAd.onClick.RemoveListener(onGoNewgame);
        }

        public void open() {
            AdsManager.Instance.showBanner("banner_pause");

            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            playing.popPause.gameObject.SetActive(true);
            playing.popPause.btnMusic.isOn = !Setting.IsSoundOn;
            playing.popPause.open();
            CCDirector.sharedDirector.pause();
            PMain.Shared.pause();

            if (!IsHomeAdAdded) {
                //add homead if needed
                HomeAdLoader homeAdLoader = AppDelegate.appDelegate.homeAdLoader;
                Texture2D image = homeAdLoader.taskImage;
                if (null != homeAdLoader.taskImage && !String.IsNullOrEmpty(homeAdLoader.taskUrl)) {
                    IsHomeAdAdded = true;
                    Sprite sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f), 100);
                    GameObject go = new GameObject();
                    Image img = go.AddComponent<Image>();
                    img.sprite = sprite;
                    img.rectTransform.anchorMin = Vector2.zero;
                    img.rectTransform.anchorMax = Vector2.one;
                    img.rectTransform.offsetMin = Vector2.zero;
                    img.rectTransform.offsetMax = Vector2.zero;
                    img.raycastTarget = false;
                    img.rectTransform.SetParent(playing.popPause.adMask.transform, false);
                    go.SetActive(true);

                    playing.popPause.btnAd.onClick.AddListener(onGoNewgame);
                }
            }
            else {
                playing.popPause.btnAd.onClick.RemoveListener(onGoNewgame);
                playing.popPause.btnAd.onClick.AddListener(onGoNewgame);
            }
        }

        private void onResume() {
            AdsManager.Instance.hideBanner();

            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            playing.showBtns();
            playing.popPause.close();
            CCDirector.sharedDirector.resume();
            PMain.Shared.resume();
        }

        private void onMusic(bool val) {
            Setting.IsSoundOn = !val;
            Setting.SaveSetting();
            
            GUIMain gui = AppDelegate.appDelegate.gui;
            for (int i=0; i<gui.Audios.Length; i++) {
                gui.Audios[i].volume = val ? 0 : 1;
            }
			Sounds.UpdateSounds();
        }

        private void onExit() {
            AdsManager.Instance.hideBanner();
            PMain.Exit();
        }

        private void onRestart() {
            AdsManager.Instance.hideBanner();
            PMain.Restart();
        }

        private void onGoNewgame () {
            Analytics.LogGoNewgameFromGamePause();
            AppDelegate.appDelegate.gotoNewGame();
        }
    }
}
#endif
