/*
 * Controls the stage list on the choose-level screen. It marks each stage slot opened, unlocked or
 * locked from the saved unlocks, opens the LevelsDialog when an opened stage is tapped, and
 * unlocks the next stage. In IAP builds an unlock spends leaves; in other builds it checks the
 * total star count. The pane listens for the store closing so it can show the screen again, and
 * cleanup releases the dialog, the button handlers and that observer.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using BBGamelib;
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.gui.chooseLevel;
using valvidor.piggy.carrot.logic.data;
using valvidor.piggy.carrot.logic.store;

namespace valvidor.piggy.carrot.logic.chooseLevel
{
    public class StagesPane
    {


        
        private int _curStage;
        private LevelsDialog _levelsDialog;


        
        public StagesPane()
        {
            // Resumes at the stage last opened in the levels dialog; any value at or below 0
            // becomes the first stage.
            _curStage = Save.Instance.lastPlayStage;
            if (_curStage <= 0)
            {
                _curStage = 0;
            }

            // stages
            updateStages();
            AppDelegate.appDelegate.gui.ChooseLevel.stagesScroller.stageIndex = _curStage;

            // levels dialog
            _levelsDialog = new LevelsDialog();

            // events
            NSNotificationCenter.defaultCenter.addObserver(this, onStoreClose, "StoreUI.OnClose");
        }



        private void updateStages()
        {
            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIChooseLevel view = gui.ChooseLevel;
            GUIStageSlot[] slots = view.stagesScroller.stageSlots;
            for (int i = 0; i < slots.Length; i++)
            {
                // Both buttons carry the stage index so that unlockStage and onStageSlotClicked
                // know which stage was tapped.
                slots[i].btnScript.intParameter = i;
                slots[i].lockBtnScript.intParameter = i;
                bool isUnlockedStage = Save.Instance.unlockStages.Contains(i);
                // Stage 0 always counts as opened, so the else branch never reads slots[-1].
                if (isUnlockedStage || i == 0 || GameConst.EnableAllLevels)
                {
                    slots[i].status = GUIStageSlot.Status.opened;
                    slots[i].btnScript.onClickCall = onStageSlotClicked;

                    int starNum = countStarNum(i);
                    slots[i].starText.text = starNum.ToString();
                }
                else
                {
                    int preStageI = i - 1;
                    // Relies on ascending order: slot i-1 already got its status earlier in this
                    // pass. As a result, only the stage right after an opened one becomes unlocked
                    // and buyable, and later stages stay locked.
                    bool unlocked = slots[preStageI].status == GUIStageSlot.Status.opened;
                    if (unlocked)
                    {
                        slots[i].status = GUIStageSlot.Status.unlocked;
                        slots[i].btnScript.onClickCall = unlockStage;
                        slots[i].lockBtnScript.onClickCall = unlockStage;
                    }
                    else
                    {
                        slots[i].status = GUIStageSlot.Status.locked;
                    }

                    // The shown cost matches what unlockStage checks: leaves in IAP builds, total
                    // stars otherwise. Both arrays are indexed by the stage being unlocked.
                    if (GameConst.HasIap)
                    {
                        slots[i].requireText.text = Config.StageRequireLeaves[i].ToString();
                    }
                    else
                    {
                        slots[i].requireText.text = Config.StageRequireStars[i].ToString();
                    }
                }

                // Turns off every unlock effect. unlockStage turns one back on after calling this
                // method, so that order matters there.
                slots[i].particle.SetActive(false);
            }
        }


        
        public void cleanup()
        {
            _levelsDialog.cleanup();

            GUIMain gui = AppDelegate.appDelegate.gui;
            GUIChooseLevel view = gui.ChooseLevel;
            for (int i = 0; i < view.stagesScroller.stageSlots.Length; i++)
            {
                view.stagesScroller.stageSlots[i].btnScript.onClickCall = null;
                view.stagesScroller.stageSlots[i].lockBtnScript.onClickCall = null;
            }

            // Removes the store-close observer added in the constructor.
            NSNotificationCenter.defaultCenter.removeObserver(this);
        }



        private void onStageSlotClicked(GUIButtonScript btn)
        {
            int stageId = btn.intParameter;
            _levelsDialog.open(stageId);
        }



        private void unlockStage(GUIButtonScript btn)
        {
            int stageId = btn.intParameter;

            if (GameConst.HasIap)
            {
                int requireLeaves = Config.StageRequireLeaves[stageId];
                if (Save.Instance.leafNum >= requireLeaves)
                {
                    // Leaves are spent before the unlock is saved, so one writeSave stores both.
                    // updateStages then shows this stage as opened and the next one as unlocked.
                    Save.Instance.leafNum -= requireLeaves;
                    Save.Instance.unlockStages.Add(stageId);
                    Save.Instance.writeSave();
                    NSNotificationCenter.defaultCenter.postNotification("LeavesChanged", this);
                    updateStages();

                    // 播放解锁动效
                    AppDelegate.appDelegate.gui.ChooseLevel.stagesScroller.stageSlots[stageId].particle.SetActive(true);
                }
                else
                {
                    // With too few leaves, the screen is hidden and the store opens on leaves. The
                    // store's close notification brings the screen back through onStoreClose.
                    GUIMain gui = AppDelegate.appDelegate.gui;
                    GUIChooseLevel view = gui.ChooseLevel;
                    view.hideUI();
                    Store.ui.storeUIPowerupsAndLeaves.startWithLeaves();
                }
            }
            else
            {
                int requireStarNum = Config.StageRequireStars[stageId];
                
                // Stars are counted over every scored level of all stages and are not spent. For
                // example, 32 stars against a requirement of 30 unlocks the stage and still leaves
                // 32. If the total falls short, nothing happens.
                int curStarNum = 0;
                foreach (int score in Save.Instance.scores.Values)
                {
                    int starNum = UtilsGame.CountStarNum(score);
                    curStarNum += starNum;
                }
                if (curStarNum >= requireStarNum)
                {
                    Save.Instance.unlockStages.Add(stageId);
                    Save.Instance.writeSave();
                    updateStages();

                    // 播放解锁动效
                    AppDelegate.appDelegate.gui.ChooseLevel.stagesScroller.stageSlots[stageId].particle.SetActive(true);
                }
            }
        }



        private void onStoreClose(NSNotification no)
        {
            // The screen is shown again only while the levels dialog is not open, as judged by its
            // animator state.
            if (!_levelsDialog.isOpen())
            {
                GUIMain gui = AppDelegate.appDelegate.gui;
                GUIChooseLevel view = gui.ChooseLevel;
                view.showUI();
            }
        }



        private int countStarNum(int stageId)
        {
            int num = 0;
            // Sums ten ids starting at stageId*10; stage 1, for example, sums the stars of ids
            // 10..19.
            int startId = stageId * 10;
            for (int i = startId; i <= startId+9; i++)
            {
                int score = Save.Instance.scores[i];
                int starNum = UtilsGame.CountStarNum(score);
                num += starNum;
            }
            return num;
        }


    }
}
