/*
 * Drives the levels dialog for one stage on the choose-level screen. It fills the shared
 * GUILevelsDialog from Save and Config, decides which levels and which of the stage's two chests
 * are locked, and handles taps on them. The constructor attaches click handlers to the dialog's
 * buttons, and cleanup detaches them. open stores the stage in _stageId, which the slot and chest
 * updates and both click handlers read, then refreshes the slots, the chests and the item bar. A
 * level tap starts play; a chest tap grants items, writes the save and refreshes the view.
 */
using BBGamelib;
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.gui.chooseLevel;
using valvidor.piggy.carrot.logic.data;
using valvidor.piggy.carrot.logic.playing;

namespace valvidor.piggy.carrot.logic.chooseLevel
{
    public class LevelsDialog
    {



        /// <summary>
        /// Holds the stage whose levels are shown. It stays -1 until open is called, so the update
        /// methods and the click handlers rely on open having run first.
        /// </summary>
        private int _stageId = -1;



        /// <summary>
        /// Wires every level slot to one shared handler. Each slot's intParameter, set later in
        /// updateLevelSlots, tells the handler which level was tapped.
        /// </summary>
        public LevelsDialog()
        {
            GUILevelsDialog dialog = AppDelegate.appDelegate.gui.ChooseLevel.levelsDialog;

            // levels button events.
            for (int i = 0; i < dialog.slots.Length; i++)
            {
                dialog.slots[i].btnScript.onClickCall = onLevelSlotClicked;
            }

            // bonuses buttons events.
            dialog.bonus1.btnScript.intParameter = 0;
            // Chest indices 0 and 1 select bonus1 or bonus2 in onChestClicked. They also form the
            // suffix of the saved taken-bonus key, e.g. "3-1".
            dialog.bonus2.btnScript.intParameter = 1;
            dialog.bonus1.btnScript.onClickCall = onChestClicked;
            dialog.bonus2.btnScript.onClickCall = onChestClicked;

        }



        /// <summary>
        /// Clears every handler the constructor set, so the shared GUI buttons stop calling into
        /// this instance. StagesPane.cleanup calls it.
        /// </summary>
        public void cleanup()
        {
            GUILevelsDialog dialog = AppDelegate.appDelegate.gui.ChooseLevel.levelsDialog;

            // levels button events.
            for (int i = 0; i < dialog.slots.Length; i++)
            {
                dialog.slots[i].btnScript.onClickCall = null;
            }

            // bonuses buttons events.
            dialog.bonus1.btnScript.onClickCall = null;
            dialog.bonus2.btnScript.onClickCall = null;
        }



        public void open(int stageId)
        {
            // Set before the updates below, which derive level ids and chest config from it.
            _stageId = stageId;
            // Recorded in Save so that StagesPane's constructor starts the scroller on this stage.
            Save.Instance.lastPlayStage = stageId;

            GUIChooseLevel view = AppDelegate.appDelegate.gui.ChooseLevel;
            view.openLevelsDialog();

            updateLevelSlots();
            updateBonuses();
            updateBottomBar();
        }



        public bool isOpen()
        {
            GUIChooseLevel view = AppDelegate.appDelegate.gui.ChooseLevel;
            // Counts the dialog as open in any layer-0 animator state not named
            // "LevelsDialogClose", so transitional states also report open.
            return !view.levelsDialog.animator.GetCurrentAnimatorStateInfo(0).IsName("LevelsDialogClose");
        }



        private void updateLevelSlots()
        {
            // First global level id of the stage. With 10 levels per stage, stage 2 gives 20, so
            // the slots map to ids 20..29 and show labels 21..30.
            int startId = _stageId * Config.LevelNumOfStage;

            GUILevelsDialog dialog = AppDelegate.appDelegate.gui.ChooseLevel.levelsDialog;
            for (int i = 0; i < dialog.slots.Length; i++)
            {
                int id = i + startId;
                GUILevelSlot slot = dialog.slots[i];

                // text
                slot.text.text = (id + 1).ToString();

                // level status
                slot.btnScript.intParameter = id;
                // A saved score marks the level as played, and its star count picks
                // played0..played3. A count outside 0..3 leaves the slot's previous status in
                // place.
                if (Save.Instance.scores.ContainsKey(id))
                {
                    int starNum = UtilsGame.CountStarNum(Save.Instance.scores[id]);
                    switch (starNum)
                    {
                        case 0:
                            slot.status = GUILevelSlot.Status.played0;
                            break;
                        case  1:
                            slot.status = GUILevelSlot.Status.played1;
                            break;
                        case 2:
                            slot.status = GUILevelSlot.Status.played2;
                            break;
                        case 3:
                            slot.status = GUILevelSlot.Status.played3;
                            break;
                    }
                }
                else
                {
                    int preId1 = id - 1;
                    int preId2 = id - 2;
                    // An unplayed level opens if it is the stage's first slot, if either of the
                    // two previous global ids has a score, or if all levels are enabled. This lets
                    // one level be skipped: id 25 opens when 23 or 24 was played. The check
                    // crosses stage boundaries, so id 21 looks at ids 20 and 19.
                    if (i == 0
                        || Save.Instance.scores.ContainsKey(preId1)
                        || Save.Instance.scores.ContainsKey(preId2)
                        || GameConst.EnableAllLevels)
                    {
                        slot.status = GUILevelSlot.Status.unlocked;
                    }
                    else
                    {
                        slot.status = GUILevelSlot.Status.locked;
                    }
                }

                // button
                slot.btnScript.button.interactable = (slot.status != GUILevelSlot.Status.locked);
            }
        }



        private void updateBonuses()
        {
            // Uses the same start id as updateLevelSlots. Chest 1 covers startId..startId+4 and
            // chest 2 covers startId+5..startId+9, five levels each.
            int startId = _stageId * Config.LevelNumOfStage;

            GUILevelsDialog dialog = AppDelegate.appDelegate.gui.ChooseLevel.levelsDialog;

            // IAP builds read chest contents from StageBonusesHasIap and other builds from
            // StageBonusesNoIap. Each row gives the item names for bonus1 and bonus2.
            if (GameConst.HasIap)
            {
                // Config stores item names as strings. Enum.Parse turns each into a kItemType
                // member by name and throws if no member matches.
                dialog.bonus1.itemType = (GUILevelsBonus.kItemType)System.Enum.Parse(typeof(GUILevelsBonus.kItemType), Config.StageBonusesHasIap[_stageId][0]);
                dialog.bonus2.itemType = (GUILevelsBonus.kItemType)System.Enum.Parse(typeof(GUILevelsBonus.kItemType), Config.StageBonusesHasIap[_stageId][1]);
            }
            else
            {
                dialog.bonus1.itemType = (GUILevelsBonus.kItemType)System.Enum.Parse(typeof(GUILevelsBonus.kItemType), Config.StageBonusesNoIap[_stageId][0]);
                dialog.bonus2.itemType = (GUILevelsBonus.kItemType)System.Enum.Parse(typeof(GUILevelsBonus.kItemType), Config.StageBonusesNoIap[_stageId][1]);
            }
            dialog.bonus1.isDirty = true;
            dialog.bonus2.isDirty = true;

            // Star requirements are set per chest, not per stage: every stage shows
            // StageBonusesRequireStars[0] and [1].
            dialog.bonus1.starNum.text = Config.StageBonusesRequireStars[0].ToString();
            dialog.bonus2.starNum.text = Config.StageBonusesRequireStars[1].ToString();

            bool debug = false;

            // bonus 1
            if (Save.Instance.tookStageBonuses.Contains(_stageId + "-" + 0))
            {
                // Taken chests are recorded in tookStageBonuses as "stageId-index", the same key
                // onChestClicked adds, e.g. "3-0" for stage 3's first chest.
                dialog.bonus1.state = GUILevelsBonus.kState.hasGotten;
            }
            else
            {
                int curStarNum = 0;
                for (int i = startId; i < startId + 5; i++)
                {
                    int score = Save.Instance.scores[i];
                    int starNum = UtilsGame.CountStarNum(score);
                    curStarNum += starNum;
                }
                // Because && binds tighter than ||, the chest unlocks when the star sum meets the
                // requirement and level startId+4 has a score, or whenever debug is true. Example:
                // with a requirement of 12, stars 3,3,2,2,2 sum to 12, and if startId+4 is scored
                // the chest is unlocked.
                if (curStarNum >= Config.StageBonusesRequireStars[0] && Save.Instance.scores.ContainsKey(startId+4) || debug)
                {
                    dialog.bonus1.state = GUILevelsBonus.kState.unlocked;
                }
                else
                {
                    dialog.bonus1.state = GUILevelsBonus.kState.locked;
                }
            }

            // bonus 2
            if (Save.Instance.tookStageBonuses.Contains(_stageId + "-" + 1))
            {
                dialog.bonus2.state = GUILevelsBonus.kState.hasGotten;
            }
            else
            {
                int curStarNum = 0;
                for (int i = startId+5; i < startId + 10; i++)
                {
                    int score = Save.Instance.scores[i];
                    int starNum = UtilsGame.CountStarNum(score);
                    curStarNum += starNum;
                }
                // Applies the same rule to the second chest over the last five levels, requiring
                // level startId+9 to have a score.
                if (curStarNum >= Config.StageBonusesRequireStars[1] && Save.Instance.scores.ContainsKey(startId + 9) || debug)
                {
                    dialog.bonus2.state = GUILevelsBonus.kState.unlocked;
                }
                else
                {
                    dialog.bonus2.state = GUILevelsBonus.kState.locked;
                }
            }

        }



        /// <summary>
        /// Shows current counts in whichever item bar matches the build. The IAP bar adds energy
        /// and leaves to the four power-up counts.
        /// </summary>
        private void updateBottomBar()
        {
            GUILevelsDialog dialog = AppDelegate.appDelegate.gui.ChooseLevel.levelsDialog;
            if (GameConst.HasIap)
            {
                // Unlimited energy shows "MAX"; otherwise a negative energy count is shown as 0.
                dialog.itemBarHasIAP.energyText.text = Save.Instance.isUnlimitedEnergy ? "MAX" : System.Math.Max(Save.Instance.energyNum, 0).ToString();
                dialog.itemBarHasIAP.leafText.text = Save.Instance.leafNum.ToString();
                dialog.itemBarHasIAP.fireabllText.text = Save.Instance.itemFireballNum.ToString();
                dialog.itemBarHasIAP.woodText.text = Save.Instance.itemWoodNum.ToString();
                dialog.itemBarHasIAP.shieldText.text = Save.Instance.itemShieldNum.ToString();
                dialog.itemBarHasIAP.frostText.text = Save.Instance.itemFrostNum.ToString();
                // Each power-up label is hidden while its count is 0.
                dialog.itemBarHasIAP.fireabllText.gameObject.SetActive(Save.Instance.itemFireballNum != 0);
                dialog.itemBarHasIAP.woodText.gameObject.SetActive(Save.Instance.itemWoodNum != 0);
                dialog.itemBarHasIAP.shieldText.gameObject.SetActive(Save.Instance.itemShieldNum != 0);
                dialog.itemBarHasIAP.frostText.gameObject.SetActive(Save.Instance.itemFrostNum != 0);
            }
            else
            {
                dialog.itemBarNoIAP.fireabllText.text = Save.Instance.itemFireballNum.ToString();
                dialog.itemBarNoIAP.woodText.text = Save.Instance.itemWoodNum.ToString();
                dialog.itemBarNoIAP.shieldText.text = Save.Instance.itemShieldNum.ToString();
                dialog.itemBarNoIAP.frostText.text = Save.Instance.itemFrostNum.ToString();
                dialog.itemBarNoIAP.fireabllText.gameObject.SetActive(Save.Instance.itemFireballNum != 0);
                dialog.itemBarNoIAP.woodText.gameObject.SetActive(Save.Instance.itemWoodNum != 0);
                dialog.itemBarNoIAP.shieldText.gameObject.SetActive(Save.Instance.itemShieldNum != 0);
                dialog.itemBarNoIAP.frostText.gameObject.SetActive(Save.Instance.itemFrostNum != 0);
            }
        }



        private void onLevelSlotClicked(GUIButtonScript btn)
        {
            // intParameter is the global level id set in updateLevelSlots; it is logged 1-based
            // and passed to PMain.Go with the current stage.
            UnityEngine.Debug.Log("Level Click : " + (btn.intParameter + 1));
            PMain.Go(_stageId, btn.intParameter);
        }



        /// <summary>
        /// Grants a chest's reward using the itemType that updateBonuses stored on the widget, adds
        /// it to Save, records the chest as taken, then refreshes the chests, the save and the bar.
        /// </summary>
        private void onChestClicked(GUIButtonScript btn)
        {
            UnityEngine.Debug.Log("Bonus Click : " + btn.intParameter);

            GUILevelsDialog dialog = AppDelegate.appDelegate.gui.ChooseLevel.levelsDialog;

            // reward type
            GUILevelsBonus.kItemType itemType;
            if (btn.intParameter == 0)
            {
                itemType = dialog.bonus1.itemType;
            }
            else if (btn.intParameter == 1)
            {
                itemType = dialog.bonus2.itemType;
            }
            else
            {
                // Any parameter other than 0 or 1 logs and returns without granting or recording
                // anything.
                UnityEngine.Debug.Log("Bonus Not found.");
                return;
            }

            // rewards
            GotItemsController.kPopItemType popItemType = GotItemsController.kPopItemType.none;
            // Each power-up adds one, and leavesN adds N leaves; leaves3, for example, adds 3 to
            // leafNum. An item type matching no branch adds nothing and reaches AddGotItem as none
            // with 0, and the chest is still recorded as taken.
            int num = 0;
            if (itemType == GUILevelsBonus.kItemType.fireball)
            {
                popItemType = GotItemsController.kPopItemType.fireball;
                num = 1;
                Save.Instance.itemFireballNum += num;
            }
            else if (itemType == GUILevelsBonus.kItemType.wood)
            {
                popItemType = GotItemsController.kPopItemType.wood;
                num = 1;
                Save.Instance.itemWoodNum += num;
            }
            else if (itemType == GUILevelsBonus.kItemType.shield)
            {
                popItemType = GotItemsController.kPopItemType.shield;
                num = 1;
                Save.Instance.itemShieldNum += num;
            }
            else if (itemType == GUILevelsBonus.kItemType.frost)
            {
                popItemType = GotItemsController.kPopItemType.frost;
                num = 1;
                Save.Instance.itemFrostNum += num;
            }
            else if (itemType == GUILevelsBonus.kItemType.leaves1)
            {
                popItemType = GotItemsController.kPopItemType.leaves;
                num = 1;
                Save.Instance.leafNum += num;
            }
            else if (itemType == GUILevelsBonus.kItemType.leaves2)
            {
                popItemType = GotItemsController.kPopItemType.leaves;
                num = 2;
                Save.Instance.leafNum += num;
            }
            else if (itemType == GUILevelsBonus.kItemType.leaves3)
            {
                popItemType = GotItemsController.kPopItemType.leaves;
                num = 3;
                Save.Instance.leafNum += num;
            }
            else if (itemType == GUILevelsBonus.kItemType.leaves4)
            {
                popItemType = GotItemsController.kPopItemType.leaves;
                num = 4;
                Save.Instance.leafNum += num;
            }
            else if (itemType == GUILevelsBonus.kItemType.leaves5)
            {
                popItemType = GotItemsController.kPopItemType.leaves;
                num = 5;
                Save.Instance.leafNum += num;
            }
            GotItemsController.AddGotItem(popItemType, num);

            // The key format matches the check in updateBonuses, so the refresh on the next line
            // shows this chest as hasGotten.
            Save.Instance.tookStageBonuses.Add(_stageId + "-" + btn.intParameter);

            updateBonuses();
            // Written after both the grant and the taken key are in Save, so one write stores
            // both.
            Save.Instance.writeSave();

            // Both notifications are posted for every reward type, for any observers of leaf or
            // power-up counts.
            NSNotificationCenter.defaultCenter.postNotification("LeavesChanged", this);
            NSNotificationCenter.defaultCenter.postNotification("PowerupChanged", this);

            // The bottom bar reads Save directly, so it is refreshed last to show the new counts.
            updateBottomBar();
        }

    }
}
