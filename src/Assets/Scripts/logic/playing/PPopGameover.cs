using UnityEngine;

#if UNITY_ANDROID || UNITY_IOS
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.gui.playing;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PPopGameover {
        public PPopGameover() {
            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            playing.popGameover.btnBack.onClick.AddListener(PMain.Exit);
            playing.popGameover.btnRestart.onClick.AddListener(PMain.Restart);
        }
        
        public void cleanup() {
            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            if (playing.popGameover.gameObject.activeSelf) {
                playing.popGameover.animator.Play("GameoverClose");
            }
            playing.popGameover.btnBack.onClick.RemoveListener(PMain.Exit);
            playing.popGameover.btnRestart.onClick.RemoveListener(PMain.Restart);
        }
        
        public void open() {
            BBGamelib.SimpleAudioEngine.sharedEngine.playEffect("ResGUI/Sounds/gameover");
            
            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIPlaying playing = gui.Playing;
            playing.popGameover.gameObject.SetActive(true);
            playing.popGameover.open();
            PMain.Shared.pause();
            
            Analytics.LogGameFailed(PMain.Shared.map.level);
        }
    }
}
#endif
