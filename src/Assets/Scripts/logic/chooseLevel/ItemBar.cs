/*
 * Shows the owned counts of the four powerups on the level screen and redraws them whenever
 * "PowerupChanged" is posted. When IAP is on, clicking the bar hides the level UI and opens the
 * store on its powerups section. cleanup removes the click listener and the observer that the
 * constructor added.
 */
using BBGamelib;
using UnityEngine;
using VALVIDOR.Shared;
using TMPro;
using UnityEngine.UI;
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.logic.data;
using PowerupKind = VALVIDOR.RPG.Utils.Consts.PowerupKind;

namespace valvidor.piggy.carrot.logic.chooseLevel
{
	public class ItemBar
	{
		public ItemBar ()
	    {
            var gui = AppDelegate.appDelegate.gui;
            var view = gui.ChooseLevel;
            
            updateItemNums();

            if (GameConst.HasIap)
            {
                view.itemBar.bar.onClick.AddListener(onItemBarClick);
            }
            // Registered whether or not IAP is on; cleanup always removes it.
            NSNotificationCenter.defaultCenter.addObserver(this, onPowerupsChanged, "PowerupChanged");
		}
		
		public void cleanup ()
		{
            // Uses the same IAP check as the constructor, so only a listener that was added gets
            // removed.
            if (GameConst.HasIap)
            {
                var gui = AppDelegate.appDelegate.gui;
                var view = gui.ChooseLevel;
                view.itemBar.bar.onClick.RemoveListener(onItemBarClick);
            }
            NSNotificationCenter.defaultCenter.removeObserver(this);
		}
        void updateItemNums()
		{
            var gui = AppDelegate.appDelegate.gui;
            var view = gui.ChooseLevel;
            
            view.itemBar.itemFireballText.text = Save.Instance.itemFireballNum.ToString();
            view.itemBar.itemWoodText.text = Save.Instance.itemWoodNum.ToString();
            view.itemBar.itemShieldText.text = Save.Instance.itemShieldNum.ToString();
            view.itemBar.itemFrostText.text = Save.Instance.itemFrostNum.ToString();

            // A zero count hides the number and dims the icon to half alpha. For example,
            // itemWoodNum 0 hides the text and sets alpha 0.5, while 3 shows "3" at alpha 1.
            view.itemBar.itemFireballText.gameObject.SetActive(Save.Instance.itemFireballNum != 0);
            view.itemBar.itemWoodText.gameObject.SetActive(Save.Instance.itemWoodNum != 0);
            view.itemBar.itemShieldText.gameObject.SetActive(Save.Instance.itemShieldNum != 0);
            view.itemBar.itemFrostText.gameObject.SetActive(Save.Instance.itemFrostNum != 0);


            view.itemBar.itemFireballCanvasGroup.alpha = Save.Instance.itemFireballNum != 0 ? 1 : 0.5f;
            view.itemBar.itemWoodCanvasGroup.alpha = Save.Instance.itemWoodNum != 0 ? 1 : 0.5f;
            view.itemBar.itemShieldCanvasGroup.alpha = Save.Instance.itemShieldNum != 0 ? 1 : 0.5f;
            view.itemBar.itemFrostCanvasGroup.alpha = Save.Instance.itemFrostNum != 0 ? 1 : 0.5f;
        }
		
		private void onItemBarClick()
		{
            var gui = AppDelegate.appDelegate.gui;
            var view = gui.ChooseLevel;
			view.hideUI ();
            store.Store.ui.storeUIPowerupsAndLeaves.startWithPowerups();
		}

        void onPowerupsChanged(NSNotification no)
        {
            updateItemNums();
        }
	}
}
