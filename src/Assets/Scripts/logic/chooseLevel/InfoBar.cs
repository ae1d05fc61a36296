using System;
using System.Collections;
using System.Collections.Generic;
using BBGamelib;
using UnityEngine;
using VALVIDOR.Shared;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.logic.data;

namespace valvidor.piggy.carrot.logic.chooseLevel
{
	public class InfoBar
	{
        Coroutine _updateEnergyLoop;
		public InfoBar ()
		{
            var gui = AppDelegate.appDelegate.gui;
            var GUIChooseLevel = gui.ChooseLevel;

            var hasIap = GameConst.HasIap;
            if (hasIap)
            {
                GUIChooseLevel.infoBar.barLeafText.text = Save.Instance.leafNum.ToString();
                updateEnergy();
                _updateEnergyLoop = GUIChooseLevel.StartCoroutine(updateEnergyLoop());
                GUIChooseLevel.infoBar.barLeafButton.onClick.AddListener(onLeafClick);
                GUIChooseLevel.infoBar.barEnergyButton.onClick.AddListener(onEnergyClick);
                NSNotificationCenter.defaultCenter.addObserver(this, onLeavesChanged, "LeavesChanged");
            }
            else
            {
                var star = 0;
                foreach (var kv in Save.Instance.scores.Values)
                {
                    var leafNum = UtilsGame.CountStarNum(kv);
                    star += leafNum;
                }
                GUIChooseLevel.infoBar.barStarText.text = star.ToString();
            }
        }
		
		public void cleanup ()
		{
            var gui = AppDelegate.appDelegate.gui;
                if (_updateEnergyLoop != null)
                {
                    gui.ChooseLevel.StopCoroutine(_updateEnergyLoop);
                    _updateEnergyLoop = null;
                }
                gui.ChooseLevel.infoBar.barLeafButton.onClick.RemoveListener(onLeafClick);
                gui.ChooseLevel.infoBar.barEnergyButton.onClick.RemoveListener(onEnergyClick);
            NSNotificationCenter.defaultCenter.removeObserver(this);
        }
        void updateEnergy()
        {
            var gui = AppDelegate.appDelegate.gui;
            var GUIChooseLevel = gui.ChooseLevel;
            //Energy
            if (Save.Instance.isUnlimitedEnergy)
            {
                GUIChooseLevel.infoBar.barEnergyText.text = "MAX";
                if (_updateEnergyLoop != null)
                {
                    gui.ChooseLevel.StopCoroutine(_updateEnergyLoop);
                    _updateEnergyLoop = null;
                }
                GUIChooseLevel.infoBar.barEnergyTime.gameObject.SetActive(false);
            }else if (Save.Instance.energyNum < Config.EnergyMaxNum)
            {
                var energyNum = Save.Instance.energyNum;
                var nowTime = DateTime.UtcNow;
                var cd = (nowTime - Save.Instance.energyTime).TotalSeconds;
                while (cd.EB(Config.EnergyCd))
                {
                    energyNum++;
                    cd -= Config.EnergyCd;
                }
                Save.Instance.energyNum = Math.Min(Config.EnergyMaxNum, energyNum);
                GUIChooseLevel.infoBar.barEnergyText.text = Math.Max(Save.Instance.energyNum, 0).ToString();
                var showCd = Math.Ceiling(Config.EnergyCd - cd);
                TimeSpan t = TimeSpan.FromSeconds(showCd);
                GUIChooseLevel.infoBar.barEnergyTimeText.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
                GUIChooseLevel.infoBar.barEnergyTime.gameObject.SetActive(true);
                Save.Instance.energyTime = nowTime - TimeSpan.FromSeconds(cd);
            }
            else
            {
                GUIChooseLevel.infoBar.barEnergyText.text = Save.Instance.energyNum.ToString();
                Save.Instance.energyTime = DateTime.UtcNow;
                GUIChooseLevel.infoBar.barEnergyTime.gameObject.SetActive(false);
            }
        }
		
        IEnumerator updateEnergyLoop()
        {
            while (true)
            {
                updateEnergy();
                yield return new WaitForSeconds(1);
            }
        }
		
		private void onLeafClick ()
		{
            var gui = AppDelegate.appDelegate.gui;
            var GUIChooseLevel = gui.ChooseLevel;
            GUIChooseLevel.hideUI();

            store.Store.ui.storeUIPowerupsAndLeaves.startWithLeaves();
		}
        void onLeavesChanged(NSNotification no)
        {
            var gui = AppDelegate.appDelegate.gui;
            var GUIChooseLevel = gui.ChooseLevel;
            GUIChooseLevel.infoBar.barLeafText.text = Save.Instance.leafNum.ToString();
        }

        void onEnergyClick()
		{
            if (!Save.Instance.isUnlimitedEnergy)
            {
                var gui = AppDelegate.appDelegate.gui;
                var GUIChooseLevel = gui.ChooseLevel;

                GUIChooseLevel.hideUI();
                store.Store.ui.storeUIEnergys.start();
            }
		}

	}
}
