/*
 * Checks the level-choosing screen in two ways. The first half drives the Player with scripts
 * whose output and written save.json are asserted on. The second half builds the screen in-process
 * through Setup and calls its panes (StagesPane, LevelsDialog, InfoBar, ItemBar) directly. The
 * in-process tests point PLAYER_DATA at a temporary folder, and Dispose puts back the value
 * captured when the class loaded. Across both halves a level's score maps to stars: 10000 gives
 * three, 7500 two, 5000 one and 100 none.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using BBGamelib;
using UnityEngine;
using valvidor.piggy.carrot.gui.chooseLevel;
using valvidor.piggy.carrot.logic.chooseLevel;
using valvidor.piggy.carrot.logic.data;
using VALVIDOR.Ads2;
using Xunit;

namespace Tests
{
	// The choose-level screen: stages, levels dialog, chests, info and item bars, leaves video, back.
	[Collection("InProcess")]
	public class ChooseLevelTests : IDisposable
	{
		/// <summary>
		/// Read once, before any in-process test overwrites the variable in Setup, so Dispose can
		/// restore the caller's value.
		/// </summary>
		static readonly string PlayerData = Environment.GetEnvironmentVariable("PLAYER_DATA");
		public void Dispose() { Environment.SetEnvironmentVariable("PLAYER_DATA", PlayerData); }

		/// <summary>
		/// Script prefix that gets from Home onto this screen: it touches the play spot and then
		/// closes the rate alert that opens on the way.
		/// </summary>
		const string Enter = "wait 5\ntouch 568 195\nwait 3\nclick AppDelegate/gui/Alert/btnClose\nwait 1\n";
		const string CL = "AppDelegate/gui/ChooseLevel/";

		/// <summary>
		/// Writes the save before the run starts, so the Player loads it. A null save leaves the
		/// run's data folder as it is.
		/// </summary>
		static PlayerRun Play(string save, string script, out string output)
		{
			var run = new PlayerRun();
			if (save != null)
				File.WriteAllText(Path.Combine(run.dataDir, "save.json"), save);
			output = run.Run(Enter + script);
			// Any line containing "Exception" anywhere in the Player's output fails the test.
			Assert.DoesNotContain("Exception", output);
			return run;
		}

		/// <summary>
		/// Returns the text from the last occurrence of marker, which is the last "show" dump.
		/// LastIndexOf gives -1 when the marker is absent, so Substring then throws.
		/// </summary>
		static string After(string output, string marker) { return output.Substring(output.LastIndexOf(marker)); }

		// ---- jobs through the Player ----

		[Fact]
		public void StageUnlockSpendsLeavesOrOpensTheLeavesStore()
		{
			// 40 leaves against a stage 2 cost of 30 leaves 10. Stage 1 shows 5 stars, that is 3
			// for level 1 (score 10000) plus 2 for level 2 (score 7500).
			var run = Play("{\"leafNum\":40,\"scores\":{\"0\":10000,\"1\":7500}}",
				"show\nclick " + CL + "stagesScroller/stageSlots1/lockBtnScript\nshow\n", out var o);
			Assert.Contains(CL + "stagesScroller/stageSlots0/starText \"5\"", o);
			Assert.Contains(CL + "stagesScroller/stageSlots1/requireText \"30\"", o);
			var after = After(o, "> show");
			Assert.Contains(CL + "stagesScroller/stageSlots1/starText \"0\"", after);
			Assert.Contains(CL + "stagesScroller/stageSlots1/particle", after);
			Assert.Contains(CL + "infoBar/barLeafText \"10\"", after);
			Assert.Contains("\"leafNum\":10", run.ReadData("save.json"));
			Assert.Contains("\"unlockStages\":[1]", run.ReadData("save.json"));

			// too few leaves: the screen hides for the leaves store, and comes back when it closes.
			run = Play("{\"leafNum\":10}", "click " + CL + "stagesScroller/stageSlots1/btnScript\nshow\n" +
				"click AppDelegate/gui/Store/PowerupsAndLeavesDialog/BtnClose\nwait 1\nshow\n", out o);
			// Cuts out only the text of the first show, taken while the store is open and before
			// its close button is clicked.
			var store = o.Substring(o.IndexOf("> show"), o.LastIndexOf("> show") - o.IndexOf("> show"));
			Assert.Contains("Store/PowerupsAndLeavesDialog/BuyLeafs", store);
			Assert.DoesNotContain(CL + "btnBack", store);
			Assert.Contains(CL + "stagesScroller/stageSlots1/requireText \"30\"", After(o, "> show"));
			Assert.Contains("\"unlockStages\":[]", run.ReadData("save.json"));
		}

		[Fact]
		public void LevelsDialogShowsStarsAndPlaysOnlyOpenLevels()
		{
			// Scores exist for levels 1 to 4. Slot 6 (level 6) stays locked because level 5 has no
			// score. Slot 5 is open because level 4 has one, even though level 4 earned no stars.
			var run = Play("{\"leafNum\":7,\"scores\":{\"0\":10000,\"1\":7500,\"2\":5000,\"3\":100}}",
				"click " + CL + "stagesScroller/stageSlots0/btnScript\nshow\nclick " + CL + "levelsDialog/slots6/btnScript\n" +
				"click " + CL + "levelsDialog/slots5/btnScript\nwait 3\nshow\n", out var o);
			var d = CL + "levelsDialog/";
			Assert.Contains(d + "slots0/stars2", o);
			Assert.Contains(d + "slots1/stars1", o);
			Assert.DoesNotContain(d + "slots1/stars2", o);
			Assert.DoesNotContain(d + "slots3/stars0", o);
			Assert.Contains(d + "slots6/lockIcon", o);
			Assert.DoesNotContain(d + "slots5/lockIcon", o);
			// Energy starts at 5 when the save has none. Playing level 6 takes one, which leaves
			// the 4 asserted against the save.
			Assert.Contains(d + "itemBarHasIAP/energyText \"5\"", o);
			Assert.Contains(d + "itemBarHasIAP/leafText \"7\"", o);
			Assert.Contains("levelsDialog/slots6/btnScript is not interactable", o);
			// Slots are zero-based and levels one-based, so clicking slot5 logs level 6.
			Assert.Contains("Level Click : 6", o);
			Assert.Contains("node   PMain", After(o, "> show"));
			Assert.Contains("\"energyNum\":4", run.ReadData("save.json"));
		}

		[Fact]
		public void ChestsGrantTheirItemsOnce()
		{
			// All ten levels of stage 1 are won with 3 stars, so both chests of that stage are
			// open. The leaves chest gives 2 leaves (10 becomes 12) and the other gives one
			// fireball.
			var run = Play("{\"leafNum\":10,\"scores\":{\"0\":10000,\"1\":10000,\"2\":10000,\"3\":10000,\"4\":10000,\"5\":10000,\"6\":10000,\"7\":10000,\"8\":10000,\"9\":10000}}",
				"click " + CL + "stagesScroller/stageSlots0/btnScript\nclick " + CL + "levelsDialog/bonus1/btnScript\nshow\n" +
				"click AppDelegate/gui/GotItems/BtnDone\nclick " + CL + "levelsDialog/bonus2/btnScript\n" +
				"click AppDelegate/gui/GotItems/BtnDone\nclick " + CL + "levelsDialog/bonus1/btnScript\n" +
				"click " + CL + "levelsDialog/btnClose\nshow\n", out var o);
			Assert.Contains("GotItems/ItemLeaves/TextLeaves \"x2\"", o);
			Assert.Contains(CL + "levelsDialog/itemBarHasIAP/leafText \"12\"", o);
			Assert.Contains(CL + "levelsDialog/bonus1/opened", o);
			Assert.Contains("bonus1/btnScript is not interactable", o);
			var after = After(o, "> show");
			Assert.Contains(CL + "infoBar/barLeafText \"12\"", after);
			Assert.Contains(CL + "itemBar/itemFireballText \"1\"", after);
			var save = run.ReadData("save.json");
			Assert.Contains("\"itemFireballNum\":1", save);
			// Taken chests are stored as "stage-chest" ids. This list is also why the third click
			// on bonus1 is refused.
			Assert.Contains("\"tookStageBonuses\":[\"0-0\",\"0-1\"]", save);
		}

		[Fact]
		public void InfoBarCountsDownEnergyAndOpensTheStores()
		{
			// 1000 s ago at 900 s per energy gives one energy (2 becomes 3), with 100 s spent on
			// the next. That leaves 800 s, shown as 13:20, or 13:19 once a second has ticked.
			var t = DateTime.UtcNow.AddSeconds(-1000).ToString("o");
			Play("{\"energyNum\":2,\"energyTime\":\"" + t + "\",\"itemWoodNum\":2}",
				"show\nclick " + CL + "infoBar/barEnergyButton\nshow\nclick AppDelegate/gui/Store/EnergyDialog/BtnClose\nwait 1\n" +
				"click " + CL + "itemBar/bar\nshow\nclick AppDelegate/gui/Store/PowerupsAndLeavesDialog/BtnClose\nwait 1\n" +
				"click " + CL + "infoBar/barLeafButton\nshow\n", out var o);
			Assert.Contains(CL + "infoBar/barEnergyText \"3\"", o);
			Assert.Matches("barEnergyTime/barEnergyTimeText \"13:(19|20)\"", o);
			Assert.Contains(CL + "itemBar/itemWoodText \"2\"", o);
			Assert.DoesNotContain(CL + "itemBar/itemFireballText", o);
			Assert.Contains("Store/EnergyDialog/BuyEnergy", o);
			Assert.Contains("Store/PowerupsAndLeavesDialog/BuyPowerups", o);
			Assert.Contains("Store/PowerupsAndLeavesDialog/BuyLeafs", After(o, "> show"));
		}

		[Fact]
		public void LeavesVideoGrantsALeaf()
		{
			// The wait before clicking gives the video placement time to load. Otherwise btnAd
			// would not be interactable, which the test rules out.
			var run = Play("{\"leafNum\":10}", "wait 2\nclick " + CL + "btnAd\nwait 2\nshow\nclick AppDelegate/gui/GotItems/BtnDone\n" +
				"click " + CL + "infoBar/barLeafButton\nshow\n", out var o);
			Assert.Contains("GotItems/ItemLeaves/TextLeaves \"x1\"", o);
			Assert.Contains(CL + "infoBar/barLeafText \"11\"", o);
			Assert.DoesNotContain("not interactable", o);
			Assert.Contains("Store/PowerupsAndLeavesDialog/BuyLeafs", After(o, "> show"));
			var save = run.ReadData("save.json");
			Assert.Contains("\"leafNum\":11", save);
			// The last ad time is no longer the default value, so watching the video recorded it.
			Assert.DoesNotContain("\"lastLeafAdTime\":\"" + DateTime.MinValue.ToString() + "\"", save);
		}

		[Fact]
		public void BackGoesHome()
		{
			Play(null, "click " + CL + "btnBack\nwait 3\nshow\n", out var o);
			var after = After(o, "> show");
			Assert.Contains("node   Home", after);
			Assert.DoesNotContain("gui " + CL.TrimEnd('/'), after);
		}

		// ---- rules, in-process ----

		static GUIChooseLevel Setup(string save)
		{
			// Order matters here. The engine is reset and PLAYER_DATA points at a fresh folder
			// before the save is written and the AppDelegate is created, so loadSave reads this
			// test's save and not a previous one.
			Engine.Reset();
			var dir = Directory.CreateTempSubdirectory("piggy-cl-").FullName;
			Environment.SetEnvironmentVariable("PLAYER_DATA", dir);
			File.WriteAllText(Path.Combine(dir, "save.json"), save);
			Config.LoadConfig();
			new GameObject("AppDelegate").AddComponent<AppDelegate>();
			Save.Instance.loadSave();
			return AppDelegate.appDelegate.gui.ChooseLevel;
		}

		[Fact]
		public void StageStatusFollowsWonAndUnlockedStages()
		{
			var view = Setup("{\"leafNum\":70,\"unlockStages\":[1],\"scores\":{\"10\":7500}}");
			// The scene has two stage slots, so a third is added and given a 60-leaf cost. That
			// lets stage 3 be bought, with 70 leaves becoming 10.
			var third = new GameObject("stageSlots2").AddComponent<GUIStageSlot>();
			view.stagesScroller.stageSlots = new[] { view.stagesScroller.stageSlots[0], view.stagesScroller.stageSlots[1], third };
			Config.StageRequireLeaves = new[] { 0, 30, 60 };
			// The pane is built only after the slots and costs are set up, and their status is
			// asserted right after construction.
			var pane = new StagesPane();
			var slots = view.stagesScroller.stageSlots;
			Assert.Equal(GUIStageSlot.Status.opened, slots[1].status);
			// Stage 2 is opened through unlockStages. Its only score, 7500 at level index 10,
			// gives 2 stars.
			Assert.Equal("2", slots[1].starText.text);
			Assert.Equal(GUIStageSlot.Status.unlocked, slots[2].status);
			Assert.Equal("60", slots[2].requireText.text);

			int leavesChanged = 0;
			// Counts "LeavesChanged" posts, so the test can check that one purchase posts exactly
			// one.
			NSNotificationCenter.defaultCenter.addObserver(this, n => leavesChanged++, "LeavesChanged");
			slots[2].lockBtnScript.click();
			Assert.Equal(10, Save.Instance.leafNum);
			Assert.Equal(GUIStageSlot.Status.opened, slots[2].status);
			Assert.True(slots[2].particle.activeSelf);
			Assert.Equal(1, leavesChanged);
			NSNotificationCenter.defaultCenter.removeObserver(this);
			// The first pane is cleaned up before a second one is built over the same slots.
			pane.cleanup();

			// without the stage before it opened, a stage is locked.
			Save.Instance.unlockStages.Clear();
			pane = new StagesPane();
			Assert.Equal(GUIStageSlot.Status.unlocked, slots[1].status);
			Assert.Equal(GUIStageSlot.Status.locked, slots[2].status);
			pane.cleanup();
			// StageRequireLeaves is static and was overwritten above, so the config is loaded
			// again for later tests.
			Config.LoadConfig();
		}

		[Fact]
		public void LevelSlotStatusComesFromScoresAndPredecessors()
		{
			// Score 100 counts as played but earns no stars (played0). Levels 5 and 6 open because
			// levels 3 and 4, two before each, have scores. Level 7 is locked because level 5 has
			// none.
			var view = Setup("{\"scores\":{\"0\":10000,\"1\":7500,\"2\":5000,\"3\":100,\"9\":5000}}");
			var dialog = new LevelsDialog();
			dialog.open(0);
			var s = view.levelsDialog.slots;
			Assert.Equal(new[] { GUILevelSlot.Status.played3, GUILevelSlot.Status.played2, GUILevelSlot.Status.played1,
				GUILevelSlot.Status.played0, GUILevelSlot.Status.unlocked, GUILevelSlot.Status.unlocked,
				GUILevelSlot.Status.locked }, new[] { s[0].status, s[1].status, s[2].status, s[3].status, s[4].status, s[5].status, s[6].status });
			Assert.False(s[6].btnScript.button.interactable);
			Assert.True(s[2].stars[0].activeSelf);
			Assert.False(s[2].stars[1].activeSelf);
			Assert.True(s[6].lockIcon.activeSelf);
			// Opening a stage's dialog records it as the last played stage, as shown again after
			// open(1).
			Assert.Equal(0, Save.Instance.lastPlayStage);

			// stage 2: its first level is open, the second too since level 10 (the one two before) is won.
			dialog.open(1);
			// Stage 2's first slot shows level 11 (index 10). Its second slot opens because index
			// 9 holds 5000.
			Assert.Equal("11", s[0].text.text);
			Assert.Equal(GUILevelSlot.Status.unlocked, s[0].status);
			Assert.Equal(GUILevelSlot.Status.unlocked, s[1].status);
			Assert.Equal(GUILevelSlot.Status.locked, s[2].status);
			Assert.Equal(1, Save.Instance.lastPlayStage);
			dialog.cleanup();
		}

		[Fact]
		public void ChestStateNeedsStarsAndTheLastLevelWon()
		{
			// 12 stars in levels 1-4 but level 5 not won: locked.
			var view = Setup("{\"scores\":{\"0\":10000,\"1\":10000,\"2\":10000,\"3\":10000,\"9\":10000}}");
			var dialog = new LevelsDialog();
			dialog.open(0);
			Assert.Equal(GUILevelsBonus.kState.locked, view.levelsDialog.bonus1.state);
			Assert.Equal(GUILevelsBonus.kState.locked, view.levelsDialog.bonus2.state);
			Assert.Equal(GUILevelsBonus.kItemType.leaves2, view.levelsDialog.bonus1.itemType);

			Save.Instance.scores[4] = 100;
			dialog.open(0);
			Assert.Equal(GUILevelsBonus.kState.unlocked, view.levelsDialog.bonus1.state);
			int powerupChanged = 0;
			NSNotificationCenter.defaultCenter.addObserver(this, n => powerupChanged++, "PowerupChanged");
			view.levelsDialog.bonus1.btnScript.click();
			NSNotificationCenter.defaultCenter.removeObserver(this);
			Assert.Equal(1, powerupChanged);
			// The save has no leaves, so the chest's 2 leaves give exactly 2.
			Assert.Equal(2, Save.Instance.leafNum);
			Assert.Equal(GUILevelsBonus.kState.hasGotten, view.levelsDialog.bonus1.state);
			Assert.Equal("x2", AppDelegate.appDelegate.gui.GotItems.TextLeaves.text);
			Assert.Contains("\"0-0\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")));

			// the same chest of stage 2 is its own.
			dialog.open(1);
			Assert.Equal(GUILevelsBonus.kState.locked, view.levelsDialog.bonus1.state);
			dialog.cleanup();
		}

		[Fact]
		public void EnergyRegeneratesPerCdUpToMax()
		{
			// never above the max, and then no countdown.
			var view = Setup("{\"energyNum\":4,\"energyTime\":\"" + DateTime.UtcNow.AddSeconds(-5000).ToString("o") + "\"}");
			var bar = new InfoBar();
			Assert.Equal(5, Save.Instance.energyNum);
			bar.cleanup();
			// A second bar reads the energy after the first bar has applied the cap.
			bar = new InfoBar();
			Assert.Equal("5", view.infoBar.barEnergyText.text);
			Assert.False(view.infoBar.barEnergyTime.gameObject.activeSelf);
			bar.cleanup();

			// one per EnergyCd (900 s), the rest of the current one counted down.
			Save.Instance.energyNum = 1;
			// 1900 s at 900 s each adds two energies (1 becomes 3) with 100 s into the next one,
			// so 800 s remain (13:20).
			Save.Instance.energyTime = DateTime.UtcNow.AddSeconds(-(2 * 900 + 100));
			bar = new InfoBar();
			Assert.Equal("3", view.infoBar.barEnergyText.text);
			Assert.Matches("^13:(19|20)$", view.infoBar.barEnergyTimeText.text);
			Assert.True(view.infoBar.barEnergyTime.gameObject.activeSelf);
			bar.cleanup();

			// Unlimited energy replaces the number with "MAX".
			Save.Instance.isUnlimitedEnergy = true;
			bar = new InfoBar();
			Assert.Equal("MAX", view.infoBar.barEnergyText.text);
			bar.cleanup();
		}

		[Fact]
		public void ItemBarHidesAndDimsEmptyPowerupsAndFollowsChanges()
		{
			// A powerup with none held hides its count and is drawn at half alpha. A
			// "PowerupChanged" post refreshes the bar from the save.
			var view = Setup("{\"itemShieldNum\":3}");
			var bar = new ItemBar();
			Assert.Equal("3", view.itemBar.itemShieldText.text);
			Assert.Equal(1f, view.itemBar.itemShieldCanvasGroup.alpha);
			Assert.False(view.itemBar.itemFrostText.gameObject.activeSelf);
			Assert.Equal(0.5f, view.itemBar.itemFrostCanvasGroup.alpha);
			Save.Instance.itemFrostNum = 1;
			NSNotificationCenter.defaultCenter.postNotification("PowerupChanged", null);
			Assert.True(view.itemBar.itemFrostText.gameObject.activeSelf);
			Assert.Equal(1f, view.itemBar.itemFrostCanvasGroup.alpha);
			bar.cleanup();
		}

		[Theory]
		[InlineData(0, 1)]
		[InlineData(3, 3)]
		public void VideoRewardIsAtLeastOneLeaf(double amount, int leaves)
		{
			Setup("{\"leafNum\":10}");
			// GetUninitializedObject builds the screen without running any constructor, so only
			// the private reward handler runs, reached through reflection.
			var screen = (ChooseLevel)RuntimeHelpers.GetUninitializedObject(typeof(ChooseLevel));
			typeof(ChooseLevel).GetMethod("onVideoReward", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(screen, new object[] { new AdPlacementRewardedEventArgs("video_levels", "ad", "leaf", amount) });
			// A reward amount of 0 still grants one leaf, while an amount of 3 grants 3.
			Assert.Equal(10 + leaves, Save.Instance.leafNum);
			Assert.Equal("x" + leaves, AppDelegate.appDelegate.gui.GotItems.TextLeaves.text);
			Assert.Contains("\"leafNum\":" + (10 + leaves), File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")));
		}
	}
}
