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
            var ChooseLevel = gui.ChooseLevel;
            
            updateItemNums();

            if (GameConst.HasIap)
            {
                ChooseLevel.itemBar.bar.onClick.AddListener(onInfoBarClick);
            }
            NSNotificationCenter.defaultCenter.addObserver(this, onPowerupsChanged, "PowerupChanged");
		}
		
		public void cleanup ()
		{
            if (GameConst.HasIap)
            {
                var gui = AppDelegate.appDelegate.gui;
                var ChooseLevel = gui.ChooseLevel;
                ChooseLevel.itemBar.bar.onClick.RemoveListener(onInfoBarClick);
            }
            NSNotificationCenter.defaultCenter.removeObserver(this);
		}
        void updateItemNums()
		{
            var gui = AppDelegate.appDelegate.gui;
            var ChooseLevel = gui.ChooseLevel;
            
            ChooseLevel.itemBar.itemFireballText.text = Save.Instance.itemFireballNum.ToString();
            ChooseLevel.itemBar.itemWoodText.text = Save.Instance.itemWoodNum.ToString();
            ChooseLevel.itemBar.itemShieldText.text = Save.Instance.itemShieldNum.ToString();
            ChooseLevel.itemBar.itemFrostText.text = Save.Instance.itemFrostNum.ToString();

            ChooseLevel.itemBar.itemFireballText.gameObject.SetActive(Save.Instance.itemFireballNum != 0);
            ChooseLevel.itemBar.itemWoodText.gameObject.SetActive(Save.Instance.itemWoodNum != 0);
            ChooseLevel.itemBar.itemShieldText.gameObject.SetActive(Save.Instance.itemShieldNum != 0);
            ChooseLevel.itemBar.itemFrostText.gameObject.SetActive(Save.Instance.itemFrostNum != 0);


            ChooseLevel.itemBar.itemFireballCanvasGroup.alpha = Save.Instance.itemFireballNum != 0 ? 1 : 0.5f;
            ChooseLevel.itemBar.itemWoodCanvasGroup.alpha = Save.Instance.itemWoodNum != 0 ? 1 : 0.5f;
            ChooseLevel.itemBar.itemShieldCanvasGroup.alpha = Save.Instance.itemShieldNum != 0 ? 1 : 0.5f;
            ChooseLevel.itemBar.itemFrostCanvasGroup.alpha = Save.Instance.itemFrostNum != 0 ? 1 : 0.5f;
        }
		
		private void onInfoBarClick()
		{
            var gui = AppDelegate.appDelegate.gui;
            var ChooseLevel = gui.ChooseLevel;
			ChooseLevel.hideUI ();
            store.Store.ui.storeUIPowerupsAndLeaves.startWithPowerups();
		}

        void onPowerupsChanged(NSNotification no)
        {
            updateItemNums();
        }
	}
}
