/*
 * Fills the top bar of the level screen. When IAP is on, it shows the leaf count and the energy,
 * recomputes energy regeneration every second with a coroutine on the view, opens the matching
 * store tab on a click, and redraws leaves on "LeavesChanged". When IAP is off, it only shows the
 * total stars across all saved scores. Energy regeneration is derived from the saved energyTime,
 * which updateEnergy rewrites so that partial progress is kept. cleanup must be called to stop the
 * coroutine and release listeners.
 */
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
        /// <summary>
        /// Handle of the running refresh coroutine; null when none is running.
        /// </summary>
        Coroutine _updateEnergyLoop;
		public InfoBar ()
		{
            var gui = AppDelegate.appDelegate.gui;
            var view = gui.ChooseLevel;

            if (GameConst.HasIap)
            {
                view.infoBar.barLeafText.text = Save.Instance.leafNum.ToString();
                updateEnergy();
                _updateEnergyLoop = view.StartCoroutine(updateEnergyLoop());
                view.infoBar.barLeafButton.onClick.AddListener(onLeafClick);
                view.infoBar.barEnergyButton.onClick.AddListener(onEnergyClick);
                NSNotificationCenter.defaultCenter.addObserver(this, onLeavesChanged, "LeavesChanged");
            }
            else
            {
                // Sums the stars of every saved score; with no scores the bar shows 0.
                var starNum = 0;
                foreach (var score in Save.Instance.scores.Values)
                {
                    starNum += UtilsGame.CountStarNum(score);
                }
                view.infoBar.barStarText.text = starNum.ToString();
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
            // Removes every observer this object registered, including "LeavesChanged".
            NSNotificationCenter.defaultCenter.removeObserver(this);
        }
        void updateEnergy()
        {
            var gui = AppDelegate.appDelegate.gui;
            var view = gui.ChooseLevel;
            //Energy
            if (Save.Instance.isUnlimitedEnergy)
            {
                view.infoBar.barEnergyText.text = "MAX";
                // With unlimited energy the display never changes, so the per-second refresh is
                // stopped.
                if (_updateEnergyLoop != null)
                {
                    gui.ChooseLevel.StopCoroutine(_updateEnergyLoop);
                    _updateEnergyLoop = null;
                }
                view.infoBar.barEnergyTime.gameObject.SetActive(false);
            }else if (Save.Instance.energyNum < Config.EnergyMaxNum)
            {
                var energyNum = Save.Instance.energyNum;
                var nowTime = DateTime.UtcNow;
                var cd = (nowTime - Save.Instance.energyTime).TotalSeconds;
                // Each loop pass adds one energy and takes one cooldown period off cd, leaving the
                // time already spent on the current period.
                while (cd.EB(Config.EnergyCd))
                {
                    energyNum++;
                    cd -= Config.EnergyCd;
                }
                // Regenerated energy is capped at the configured maximum.
                Save.Instance.energyNum = Math.Min(Config.EnergyMaxNum, energyNum);
                // A negative stored count is displayed as 0.
                view.infoBar.barEnergyText.text = Math.Max(Save.Instance.energyNum, 0).ToString();
                // Seconds until the next point, rounded up. With a 300 s cooldown and 150.2 s left
                // in cd, this gives ceil(149.8) = 150, shown as "02:30".
                var showCd = Math.Ceiling(Config.EnergyCd - cd);
                TimeSpan t = TimeSpan.FromSeconds(showCd);
                view.infoBar.barEnergyTimeText.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
                view.infoBar.barEnergyTime.gameObject.SetActive(true);
                // Moves energyTime back to the start of the current partial period, so the next
                // call counts the leftover seconds again instead of losing them.
                Save.Instance.energyTime = nowTime - TimeSpan.FromSeconds(cd);
            }
            else
            {
                view.infoBar.barEnergyText.text = Save.Instance.energyNum.ToString();
                // While energy is full, the timer is pinned to now, so a new cooldown starts from
                // the moment energy drops below the maximum.
                Save.Instance.energyTime = DateTime.UtcNow;
                view.infoBar.barEnergyTime.gameObject.SetActive(false);
            }
        }
		
        /// <summary>
        /// Loops until it is stopped by cleanup or by updateEnergy when energy becomes unlimited.
        /// </summary>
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
            var view = gui.ChooseLevel;
            view.hideUI();

            // Hides the level UI first, then opens the store on its leaves section.
            store.Store.ui.storeUIPowerupsAndLeaves.startWithLeaves();
		}
        void onLeavesChanged(NSNotification no)
        {
            var gui = AppDelegate.appDelegate.gui;
            var view = gui.ChooseLevel;
            view.infoBar.barLeafText.text = Save.Instance.leafNum.ToString();
        }

        void onEnergyClick()
		{
            // Clicks are ignored while energy is unlimited.
            if (!Save.Instance.isUnlimitedEnergy)
            {
                var gui = AppDelegate.appDelegate.gui;
                var view = gui.ChooseLevel;

                view.hideUI();
                store.Store.ui.storeUIEnergys.start();
            }
		}

	}
}
