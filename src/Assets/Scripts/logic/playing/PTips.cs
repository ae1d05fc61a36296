/*
 * Shows the level's tip steps one after another, keeping the game and the director paused until
 * the last step is clicked. Config.tips for the level holds indexes into the tip's step objects. A
 * null entry hides the tip and leaves play running.
 */
using UnityEngine;
using UnityEngine.UI;

using BBGamelib;
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.gui.playing;
using valvidor.piggy.carrot.logic.data;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PTips : CCNode
    {
        int[] _tips;
        int _curTipIndex;

        public PTips() {
            _curTipIndex = 0;

            _tips = Config.tips[PMain.Shared.map.level];

            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            if (_tips != null) {
                playing.tip.gameObject.SetActive(true);
                playing.tip.onClickEvent = onTipClick;
                updateTip();
                PMain.Shared.pause();
                CCDirector.sharedDirector.pause();
            }
            else {
                playing.tip.gameObject.SetActive(false);
            }
        }

        public override void onExit() {
            base.onExit();
            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            playing.tip.gameObject.SetActive(false);
        }

        private void onTipClick() {
            _curTipIndex ++;
            // Past the last step, the node removes itself, which runs onExit and hides the tip,
            // and play resumes.
            if (_curTipIndex < _tips.Length) {
                updateTip();
            }
            else {
                removeFromParent();
                PMain.Shared.resume();
                CCDirector.sharedDirector.resume();
            }
            
            SimpleAudioEngine.sharedEngine.playEffect("ResGUI/Sounds/button-02");
        }

        private void updateTip() {
            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            for (int i=0; i<playing.tip.steps.Length; i++) {
                playing.tip.steps[i].gameObject.SetActive(false);
            }

            // Every _tips value must be a valid index into steps.
            playing.tip.steps[_tips[_curTipIndex]].gameObject.SetActive(true);
        }
    }
}
