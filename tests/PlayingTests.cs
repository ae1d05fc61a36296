using System;
using System.IO;
using System.Reflection;
using BBGamelib;
using UnityEngine;
using valvidor.piggy.carrot.logic;
using valvidor.piggy.carrot.logic.data;
using valvidor.piggy.carrot.logic.playing;
using VALVIDOR.Ads2;
using Xunit;

namespace Tests
{
	// Playing a level: PMain.Go, tips, moving, gravity, win, game over, pause, restart, next level, exit.
	// Cell (c,r) (r from the bottom) is at window (481+87(c-4), 123+87r) on level 2 and (351+87(c-4), 123+87r) on level 3 (show).
	[Collection("InProcess")]
	public class PlayingTests : IDisposable
	{
		/// <summary>
		/// Captured once; Dispose restores it because the in-process Setup points PLAYER_DATA at
		/// its own temp folder.
		/// </summary>
		static readonly string PlayerData = Environment.GetEnvironmentVariable("PLAYER_DATA");
		public void Dispose() { Environment.SetEnvironmentVariable("PLAYER_DATA", PlayerData); }

		const string P = "AppDelegate/gui/Playing/";

		// Home, the level's slot (stage 1), gate (waits for the gate), tips clicked away when skipTips.
		static string Enter(int level, bool skipTips = true, string gate = "wait 3\n")
		{
			// Level is 1-based; the dialog's slot names count from 0.
			return "wait 5\ntouch 568 195\nwait 3\nclick AppDelegate/gui/ChooseLevel/stagesScroller/stageSlots0/btnScript\nwait 1\n" +
				"click AppDelegate/gui/ChooseLevel/levelsDialog/slots" + (level - 1) + "/btnScript\n" + gate +
				(skipTips ? "click " + P + "tip/btn\nclick " + P + "tip/btn\nwait 1\n" : "");
		}

		static PlayerRun Play(string save, string script, out string output, bool adsDebug = false)
		{
			var run = new PlayerRun();
			File.WriteAllText(Path.Combine(run.dataDir, "save.json"), save);
			// IsAdsDebugMode is on only for tests that check the "[AdPlacement ...]" log lines.
			File.WriteAllText(Path.Combine(run.dataDir, "seting.json"),
				"{\"IsSoundOn\":true,\"AlreadyOpenAlert\":true,\"IsAdsDebugMode\":" + (adsDebug ? "true" : "false") + "}");
			output = run.Run(script);
			// Any exception text anywhere in the output fails the test.
			Assert.DoesNotContain("Exception", output);
			return run;
		}

		/// <summary>
		/// Output from the last marker to the end. Throws when the marker is absent, since
		/// LastIndexOf gives -1.
		/// </summary>
		static string After(string output, string marker) { return output.Substring(output.LastIndexOf(marker)); }

		// ---- jobs through the Player ----

		[Fact]
		public void GoSpendsEnergyAndBuildsTheLevelOrOpensTheEnergyStore()
		{
			// With energyNum 1, Go spends the only energy, so the restart finds 0.
			var run = Play("{\"energyNum\":1,\"scores\":{\"0\":10000}}", Enter(2, true, "wait 0.3\nshow\nwait 3\nshow\n") +
				"click " + P + "btnPause\nwait 1\nclick " + P + "popPause/btnRestart\nwait 3\nshow\n", out var o);
			// The output between "wait 0.3" and the next "wait 3", while the gate is still closed.
			var gate = o.Substring(o.IndexOf("> wait 0.3"), o.IndexOf("> wait 3", o.IndexOf("> wait 0.3")) - o.IndexOf("> wait 0.3"));
			Assert.Contains("gui AppDelegate/gui/Loading", gate);
			var level = o.Substring(o.IndexOf("Analytics: GamePlay level=1"));
			Assert.Contains(P + "stepText \"0\"", level);
			// Window x = 481+87(c-4), y = 123+87r; cell (4,0) gives (481,123) and carrot (6,0)
			// gives (655,123).
			Assert.Contains("CCSprite wall.png at (481,123)", level);     // cell (4,0)
			Assert.Contains("CCSprite end_01.png at (655,123)", level);   // carrot (6,0)
			Assert.Contains("BBFlashMovie ResFlashs/hero-swf/idle at (481,253)", level);   // hero (4,2)
			Assert.Contains("node     PTTouchController", level);
			Assert.DoesNotContain("gui AppDelegate/gui/Loading", level);
			// restart with no energy left: the energy store opens, nothing more is spent.
			Assert.Contains("gui AppDelegate/gui/Store/EnergyDialog/BuyEnergy", After(o, "> show"));
			// Split yields one piece more than the matches, so 2 means exactly one GamePlay.
			Assert.Equal(2, o.Split("Analytics: GamePlay").Length);
			Assert.Contains("\"energyNum\":0,", run.ReadData("save.json"));
		}

		[Fact]
		public void TipsPauseTheLevelUntilTheLastStepIsClicked()
		{
			Play("{}", Enter(1, false) + "show\nclick " + P + "tip/btn\nshow\nclick " + P + "tip/btn\nwait 1\nshow\n" +
				"touch 481 210\nwait 0.3\nshow\n", out var o);
			// shows[0] is everything before the first show; shows[i] is the output after the i-th
			// show.
			var shows = o.Split("> show");
			Assert.Contains(P + "tip/steps0", shows[1]);
			Assert.DoesNotContain(P + "tip/steps1", shows[1]);
			Assert.Contains(P + "tip/steps1", shows[2]);
			Assert.DoesNotContain(P + "tip", shows[3]);
			Assert.DoesNotContain("node     PTips", shows[3]);
			Assert.Contains("CCSprite arrow-down.png at (655,29", shows[4]);   // the hero can go onto the carrot
		}

		[Fact]
		public void MovingPushesTilesAndTheHeroAndCountsSteps()
		{
			// level 3: H.B..C over WWW.WW; an empty cell, the box, its right arrow, the hero while the box moves.
			Play("{\"scores\":{\"0\":10000,\"1\":10000}}", Enter(3) + "touch 698 383\nwait 0.3\nshow\ntouch 525 210\nwait 0.3\nshow\n" +
				"touch 611 210\ntouch 351 210\nwait 0.1\nshow\nwait 2\nshow\ntouch 351 210\nwait 0.3\nshow\ntouch 785 297\nwait 0.5\nshow\n", out var o);
			var shows = o.Split("> show");
			Assert.DoesNotContain("choose.png", shows[1]);
			Assert.Contains("CCSprite choose.png at (525,210)", shows[2]);
			Assert.Contains("CCSprite arrow-left.png at (438,210)", shows[2]);
			Assert.Contains("CCSprite arrow-down.png at (611,210)", shows[2]);
			Assert.Contains(P + "stepText \"1\"", shows[3]);
			Assert.DoesNotContain("choose.png", shows[3]);                  // touched while the box moves
			Assert.Contains("CCSprite box.png at (611,123)", shows[4]);     // fell into the pit
			Assert.Contains("CCSprite arrow-down.png at (785,29", shows[5]);
			Assert.Contains(P + "stepText \"2\"", shows[6]);
			Assert.Contains("hero-swf/run", shows[6]);
		}

		[Fact]
		public void WinOpensThePopupWithStarsAndSavesTheScore()
		{
			var run = Play("{\"scores\":{\"0\":10000}}", Enter(2) + "touch 481 297\nwait 0.3\ntouch 655 210\nwait 3\nshow\nwait 4\nshow\n", out var o);
			Assert.DoesNotContain(P + "popWin", o.Split("> show")[1]);
			var win = After(o, "> show");
			Assert.Contains("Analytics: GameWin level=1 score=3", o);
			Assert.Contains("hero-swf/eat", win);
			Assert.Contains(P + "popWin/stars2", win);
			Assert.Contains(P + "popWin/bonus", win);
			var save = run.ReadData("save.json");
			Assert.Contains("\"scores\":{\"0\":10000,\"1\":10000}", save);
			Assert.Contains("\"energyNum\":5,", save);   // 5, one spent, one back for 3 stars
		}

		[Fact]
		public void GameOverWhenATileFallsOnTheHero()
		{
			// level 3: the hero onto the box, down into the pit, then the box pushed onto it.
			var run = Play("{\"scores\":{\"0\":10000,\"1\":10000}}", Enter(3) + "touch 351 210\nwait 0.3\ntouch 525 297\nwait 3\n" +
				"touch 525 297\nwait 0.3\ntouch 611 123\nwait 3\ntouch 525 210\nwait 0.3\ntouch 611 210\nwait 2\nshow\n" +
				"click " + P + "popGameover/btnBack\nwait 2\nshow\n", out var o);
			// Two pieces: the failure is logged exactly once.
			Assert.Equal(2, o.Split("Analytics: GameFailed level=2").Length);
			var over = o.Split("> show")[1];
			Assert.Contains(P + "popGameover/btnRestart", over);
			Assert.DoesNotContain("hero-swf", over);
			Assert.Contains("CCSprite box.png at (611,123)", over);
			Assert.Contains("node   ChooseLevel", After(o, "> show"));
			// The save has no energyNum and starts at 5; one was spent and none returned on
			// failure.
			Assert.Contains("\"energyNum\":4,", run.ReadData("save.json"));
		}

		[Fact]
		public void PausePopupPausesTheDirectorAndResumes()
		{
			// pause before the gate opens: nothing; then while the box falls into the pit: it stays until resumed.
			var run = Play("{\"scores\":{\"0\":10000,\"1\":10000}}", Enter(3, true, "wait 0.7\nclick " + P + "btnPause\nwait 0.1\nshow\nwait 3\n") +
				"touch 525 210\nwait 0.3\ntouch 611 210\nwait 0.3\nclick " + P + "btnPause\nwait 2\nshow\nclick " + P + "popPause/btnMusic\n" +
				"click " + P + "popPause/btnResume\nwait 2\nshow\nclick " + P + "btnPause\nclick " + P + "popPause/btnClose\nwait 1\nshow\n", out var o, true);
			var shows = o.Split("> show");
			Assert.DoesNotContain("gui " + P + "popPause", shows[1]);
			Assert.Contains(P + "popPause/btnRestart", shows[2]);
			// The banner is checked across both shows because the pause clicks land before each of
			// them.
			Assert.Contains("[AdPlacement showBanner] 'banner_pause'", shows[1] + shows[2]);
			Assert.DoesNotContain("CCSprite box.png at (611,123)", shows[2]);
			Assert.Contains("Audio: music volume 0", shows[2]);
			Assert.Contains("[AdPlacement HideBanner]", shows[2].Substring(shows[2].IndexOf("btnResume")));
			Assert.DoesNotContain("gui " + P + "popPause", shows[3]);
			Assert.Contains("CCSprite box.png at (611,123)", shows[3]);
			Assert.DoesNotContain("gui " + P + "popPause", shows[4]);
			Assert.Contains("\"IsSoundOn\":false", run.ReadData("seting.json"));
		}

		[Fact]
		public void RestartNextAndBackWithAnInterstitialEveryFifthTime()
		{
			const string win = "touch 481 297\nwait 0.3\ntouch 655 210\nwait 6\n";
			const string restart = "click " + P + "btnPause\nwait 0.5\nclick " + P + "popPause/btnRestart\nwait 3\n";
			var run = Play("{\"scores\":{\"0\":10000}}", Enter(2) + win + "click " + P + "popWin/btnRestart\nwait 3\n" + win +
				"click " + P + "popWin/btnNext\nwait 3\n" + restart + restart + restart + "show\nclick " + P + "popPause/btnBack\nwait 2\nshow\n", out var o, true);
			// Three pieces mean two GamePlay lines for level 1.
			Assert.Equal(3, o.Split("Analytics: GamePlay level=1").Length);   // played, restarted
			Assert.Equal(4, o.Split("Analytics: GamePlay level=2").Length);   // next, two restarts, the fifth shows the ad
			Assert.Contains("[AdPlacement showInterstitial] 'interstitial_game'", After(o, "_AdInterTicker='5'"));
			// No interstitial before the ticker reaches 5.
			Assert.DoesNotContain("[AdPlacement showInterstitial]", o.Substring(0, o.IndexOf("_AdInterTicker='5'")));
			Assert.Contains("node   ChooseLevel", After(o, "> show"));
			Assert.Contains("\"energyNum\":2,", run.ReadData("save.json"));   // 5 -1 +1 -1 +1 -1 -1 -1
		}

		// ---- rules, in-process ----

		// Home as the Player starts it, then PMain.Go(level) until the gate has opened.
		static PMain Setup(int level, string save = "{}")
		{
			// end the last scene while PMain.Shared is still its own (one left by another class may hold destroyed objects)
			try { CCDirector.Reset(); } catch (NullReferenceException) { }
			// Cleared so PMain.Go builds a fresh PMain instead of reusing the last test's.
			PMain.Shared = null;
			Engine.Reset();
			// The static ticker survives across tests; zeroed so interstitial counting starts
			// fresh.
			typeof(PMain).GetField("_AdInterTicker", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
			Screen.SetResolution(1136, 640, true);
			var dir = Directory.CreateTempSubdirectory("piggy-pl-").FullName;
			Environment.SetEnvironmentVariable("PLAYER_DATA", dir);
			File.WriteAllText(Path.Combine(dir, "save.json"), save);
			File.WriteAllText(Path.Combine(dir, "seting.json"), "{\"AlreadyOpenAlert\":true}");
			new GameObject("AdsManager").AddComponent<AdsManager>();
			new GameObject("AppDelegate").AddComponent<AppDelegate>();
			// Five seconds reach Home, as "wait 5" does in the Player scripts.
			Run(5);
			PMain.Go(0, level);
			Run(2);
			Assert.True(PMain.Shared.session.isGameStart);
			return PMain.Shared;
		}

		static void Run(float seconds)
		{
			// Sixty fixed steps of 1/60 s per second, so Run(2) is 120 steps. A fractional total
			// rounds up to a whole step.
			for (int i = 0; i < seconds * 60; i++)
				Engine.Step(1f / 60);
		}

		/// <summary>
		/// Grid takes row first; Cell takes column first.
		/// </summary>
		static Vector2 Cell(int col, int row) { return Grid.GridCenterToPixels(new Grid(row, col)); }

		[Fact]
		public void ScoreAndStarsFollowStepsAgainstPerfect()
		{
			Assert.Equal(10000, PUtils.CountScore(2, 2));
			Assert.Equal(7500, PUtils.CountScore(3, 2));
			Assert.Equal(5000, PUtils.CountScore(4, 2));
			Assert.Equal(100, PUtils.CountScore(3, 1));      // 0 reads as 100
			Assert.Equal(3, UtilsGame.CountStarNum(10000));
			Assert.Equal(2, UtilsGame.CountStarNum(9999));
			Assert.Equal(1, UtilsGame.CountStarNum(5000));
			Assert.Equal(0, UtilsGame.CountStarNum(100));

			// a worse replay keeps the best score and gives no energy; a perfect one gives one below the maximum only.
			var main = Setup(1, "{\"energyNum\":3,\"scores\":{\"1\":7500}}");
			// Go in Setup already spent one energy, 3 to 2. Two steps is worse than the saved
			// 7500.
			main.session.stepCount = 2;
			main.popGamewin();
			Assert.Equal(7500, Save.Instance.scores[1]);
			Assert.Equal(2, Save.Instance.energyNum);
			main.session.stepCount = 1;
			main.popGamewin();
			Assert.Equal(10000, Save.Instance.scores[1]);
			Assert.Equal(3, Save.Instance.energyNum);
			// At the maximum, a perfect win adds nothing.
			Save.Instance.energyNum = Config.EnergyMaxNum;
			main.popGamewin();
			Assert.Equal(Config.EnergyMaxNum, Save.Instance.energyNum);
			Run(2);
			Assert.True(AppDelegate.appDelegate.gui.Playing.popWin.stars[2].gameObject.activeSelf);
		}

		[Fact]
		public void GridAndFindTile()
		{
			// Cells are 120 px, centre (120c+60, 120r+60). (-1,-121) floors to col -1, row -2.
			// Centre (420,300) plus (59,-59) stays in cell (3,2).
			Assert.Equal(new Vector2(60, -60), Cell(0, -1));
			var g = Grid.PixelsToGrid(new Vector2(-1, -121));
			Assert.Equal((-2, -1), (g.row, g.col));
			g = Grid.PixelsToGrid(Cell(3, 2) + new Vector2(59, -59));
			Assert.Equal((2, 3), (g.row, g.col));

			// Maps/2.txt: ....H........ / ....WW.W..... / ....WWCW..... (13x5)
			var map = Setup(1).map;
			Assert.IsType<PTHero>(map.findTile(Cell(4, 2)));
			Assert.IsType<PTEndPoint>(map.findTile(Cell(6, 0)));
			Assert.IsType<PTGround>(map.findTile(Cell(6, -1)));
			Assert.Null(map.findTile(Cell(6, 1)));      // empty cell
			Assert.Null(map.findTile(Cell(-1, 0)));     // outside the map
			Assert.Null(map.findTile(Cell(4, -2)));
			Assert.Null(map.findTile(Cell(13, 0)));
			// Columns 4 to 7 are the ones holding walls.
			Assert.Equal((4, 7, 1), (map.minCol, map.maxCol, map.perfectStep));
		}

		[Fact]
		public void HasActingTilesSkipsRemovedTilesAndSeesMovingOnes()
		{
			var map = Setup(1).map;
			var hero = map.findTile(Cell(4, 2));
			Assert.False(map.hasActingTiles());
			hero.isActing = true;
			Assert.True(map.hasActingTiles());
			hero.isToRemove = true;
			Assert.False(map.hasActingTiles());
			hero.isToRemove = false;
			hero.isActing = false;
			// A removed tile kept in tmpTiles still counts as acting while its curSpeed is
			// non-zero.
			map.removeTile(hero, false);     // moving tiles wait in tmpTiles
			hero.curSpeed = 1;
			Assert.True(map.hasActingTiles());
		}

		[Fact]
		public void TickerLandsTilesAndEndsTheGameOnTheHero()
		{
			// a box falls into the gap onto the carrot and lands on its cell.
			var main = Setup(1);
			// Row 4, column 6: above the gap at (6,1), so it lands on the carrot at row 1.
			var box = new PTBox(new Grid(4, 6));
			main.map.addTile(box);
			Run(2);
			Assert.Equal((1, 6, 0f), (box.grid.row, box.grid.col, box.curSpeed));
			Assert.Equal(120f, box.view.positionY, 0.01f);
			Assert.False(main.session.isGameFinished);

			// with a shield the hero holds a falling box.
			var hero = (PTHero)main.map.findTile(Cell(4, 2));
			// Without this shield, the same drop ends the game in the case below.
			hero.addShield();
			main.map.addTile(new PTBox(new Grid(4, 4)));
			Run(2);
			Assert.False(main.session.isGameFinished);
			Assert.Contains(hero, main.map.tileCols[4]);

			// without, it squashes the hero: game over.
			main = Setup(1);
			main.map.addTile(new PTBox(new Grid(4, 4)));
			Run(2);
			Assert.True(main.session.isGameFinished);
			Assert.DoesNotContain(main.map.tileCols[4], t => t.type == PTile.kType.hero);
			Assert.True(AppDelegate.appDelegate.gui.Playing.popGameover.gameObject.activeSelf);

			// the hero standing on a cage ends the game; the popup opens when the cage has shaken.
			main = Setup(1);
			// The wall under the hero at (4,1) is swapped for a cage.
			main.map.removeTile(main.map.findTile(Cell(4, 1)));
			main.map.addTile(new PTCage(new Grid(1, 4)));
			// After 0.1 s the game is already finished, but the popup waits for the shake.
			Run(0.1f);
			Assert.True(main.session.isGameFinished);
			Assert.False(AppDelegate.appDelegate.gui.Playing.popGameover.gameObject.activeSelf);
			Run(3);
			Assert.True(AppDelegate.appDelegate.gui.Playing.popGameover.gameObject.activeSelf);
		}

		[Fact]
		public void NextAfterTheTenthLevelOfAStageGoesBackToChooseLevel()
		{
			// Go's level counts from 0 (Setup(1) loads Maps/2.txt), so 9 is the stage's tenth and
			// last.
			Setup(8);
			PMain.NextLevel();
			Run(2);
			Assert.Equal(9, PMain.Shared.map.level);
			PMain.NextLevel();
			Run(2);
			Assert.Null(PMain.Shared);
			Assert.IsType<valvidor.piggy.carrot.logic.chooseLevel.ChooseLevel>(CCDirector.sharedDirector.runningScene.children[0]);
		}
	}
}
