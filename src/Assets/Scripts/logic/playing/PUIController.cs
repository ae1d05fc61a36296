/*
 * Builds the in-game GUI for a session. It shows the playing screen and creates the pause,
 * game-over and win popups and the item controller, and starts play when the loading screen
 * reports it has opened. toExit releases the popups' listeners and the ad placements. onExit hides
 * the screen and removes the pause listener, so both are needed to undo the constructor.
 */
using UnityEngine;

using BBGamelib;
using VALVIDOR.Ads2;
using VALVIDOR.Shared;
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.gui.playing;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PUIController : CCNode
    {
        PPopPause _popPause;
        PPopGameover _popGameover;
        PPopGamewin _popGamewin;
        PUIItemController _itemController;

        public PUIController() {
            GUIMain gui = AppDelegate.appDelegate.gui;
			GUIPlaying playing = gui.Playing;
			playing.gameObject.SetActive(true);
            
            // The loading text and pause button are mutually exclusive, chosen by
            // GameConst.k_Shortcut_EnterGame.
            playing.loadingText.gameObject.SetActive( GameConst.k_Shortcut_EnterGame );
            playing.btnPause.gameObject.SetActive( !GameConst.k_Shortcut_EnterGame );

            playing.showBtns();
            playing.stepText.text = 0.ToString();
            
            _popPause = new PPopPause();
            _popGameover = new PPopGameover();
            _popGamewin = new PPopGamewin();
            _itemController = new PUIItemController();
            addChild(_itemController);
            
            playing.btnPause.onClick.AddListener(popGamepause);
            
            // The game starts only through this callback, after gui.Loading.open is run from the
            // CCSchedule.RepeatFrame call below.
            gui.Loading.onOpenEvent = onGateOpen;
            
            CCSchedule.RepeatFrame(2, () => {
                gui.Loading.open();
            });
            
            // Ads
            AdsManager.Instance.hideBanner();
            AdsManager.Instance.loadPlacement("video_game");
            AdsManager.Instance.loadPlacement("interstitial_game");
        }

        void onGateOpen () {
            PMain.Shared.startGame();
        }

        /**
        * Release all the rigister
        */
        public void toExit() {
            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            playing.showBtns();
            _popPause.cleanup();
            _popGameover.cleanup();
            _popGamewin.cleanup();

            AdsManager.Instance.stopPlacement("video_game");
            AdsManager.Instance.stopPlacement("interstitial_game");
        }

        public override void onExit() {
            base.onExit();
            GUIMain gui = AppDelegate.appDelegate.gui;
            
            GUIPlaying playing = gui.Playing;
            playing.gameObject.SetActive(false);
            
            playing.btnPause.onClick.RemoveListener(popGamepause);
        }

        /// <summary>
        /// Shows session.stepCount; the constructor starts the text at 0.
        /// </summary>
        public void updateSteps() {
            GUIMain gui = AppDelegate.appDelegate.gui;
			GUIPlaying playing = gui.Playing;
			playing.stepText.text = PMain.Shared.session.stepCount.ToString();
        }

        private void popGamepause() {
            // Pausing is ignored before the game starts and after it finishes, so the pause popup
            // can't open over the end of a game.
            if (!PMain.Shared.session.isGameStart || PMain.Shared.session.isGameFinished )
                return;
            
            hideBtns();
            _popPause.open();
            _itemController.resetAllToggles();
        }

        public void popGameover() {
            _popGameover.open();
        }

        public void popGamewin(int starNum) {
            _popGamewin.open(starNum);
        }

        private void hideBtns() {
            GUIMain gui = AppDelegate.appDelegate.gui;
			GUIPlaying playing = gui.Playing;
			// Pad aspect hides the buttons with the horizontal layout; every other aspect uses the
			// vertical one.
			if (PMap.AspectType == PMap.kAspectType.pad)
				playing.hideBtnsH();
			else
				playing.hideBtnsV();
        }
    }
}
