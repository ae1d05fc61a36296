/*
 * Tests the game two ways. Some tests start the built Player as a separate process through
 * PlayerRun, feed it a command script, and check the text it prints and the save file it leaves.
 * The other tests drive the engine in-process: they reset it, mount an AppDelegate whose scene is
 * empty, and step frames of 1/60 s. The out-of-process tests share Play, which seeds the data
 * folder and rejects any printed exception, and Section, which cuts the output between two echoed
 * commands. The in-process tests share Start and Step, and restore any static setting they change
 * in a finally block.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BBGamelib;
using UnityEngine;
using valvidor.piggy.carrot;
using valvidor.piggy.carrot.logic.data;
using valvidor.piggy.carrot.logic.playing;
using VALVIDOR.Shared;
using Xunit;

namespace Tests
{
	// TestLevels, sounds, window size, app exit, and the VALVIDOR.Shared helpers the game does not call.
	[Collection("InProcess")]
	public class MiscTests
	{
		/// <summary>
		/// Written into every run so that sound is on and the alert counts as already opened; the
		/// key names must match what the game loads.
		/// </summary>
		const string SettingJson = "{\"IsSoundOn\":true,\"AlreadyOpenAlert\":true}";

		/// <summary>
		/// A null save writes no save.json, so the Player starts from its own defaults; the
		/// settings file is always written. The exception check runs before any test's own
		/// assertions, so a crash shows up as a crash and not as a missing line.
		/// </summary>
		static PlayerRun Play(string save, string script, out string output)
		{
			var run = new PlayerRun();
			if (save != null)
				File.WriteAllText(Path.Combine(run.dataDir, "save.json"), save);
			File.WriteAllText(Path.Combine(run.dataDir, "seting.json"), SettingJson);
			output = run.Run(script);
			Assert.DoesNotContain("Exception", output);
			return run;
		}

		/// <summary>
		/// Returns the output from the first occurrence of from up to, but not including, the first
		/// occurrence of to after it. If either marker is missing, Substring gets a negative index
		/// or length and throws.
		/// </summary>
		static string Section(string output, string from, string to)
		{
			int start = output.IndexOf(from);
			// The search for to starts after from, so a marker such as "> wait 2" cannot match
			// inside from itself. For example, "A> wait 4 B> wait 2 C" cut from "> wait 4" to ">
			// wait 2" gives "> wait 4 B".
			return output.Substring(start, output.IndexOf(to, start + from.Length) - start);
		}

		// ---- jobs through the Player ----

		[Fact]
		public void TestLevelsPlaysEveryLevelThatHasAMapFiveSecondsEachInItsStage()
		{
			// Waits for Home, starts TestLevels, shows the scene after 4 s, then waits 2 s, then
			// 110 s more so that every level can run, and shows the scene again. The echoed ">
			// wait 4" and "> wait 2" are the markers for the sections below.
			Play("{\"isUnlimitedEnergy\":true}", "wait 3\ncall TestLevels.StartTest\nwait 4\nshow\nwait 2\nwait 110\nshow\n", out var o);
			// Within 4 s of the call only level 0 may have started; level 1 must start during the
			// next 2 s.
			var first = Section(o, "> wait 4", "> wait 2");
			Assert.Contains("GamePlay level=0", first);
			Assert.DoesNotContain("GamePlay level=1", first);
			Assert.Contains("CCSprite ResGUI/Textures/bg-01", first);
			Assert.Contains("Audio: play music Bgm/loop1", first);
			Assert.Contains("GamePlay level=1", Section(o, "> wait 2", "> wait 110"));
			for (int level = 0; level < 20; level++)
				Assert.Contains("GamePlay level=" + level + "\n", o);
			Assert.DoesNotContain("GamePlay level=20", o);
			Assert.DoesNotContain("Error", o);
			// Only output after level 10 starts is searched, so loop2 must begin at or after that
			// level.
			Assert.Contains("Audio: play music Bgm/loop2", o.Substring(o.IndexOf("GamePlay level=10")));
			// Searches from the last show, which comes after all twenty levels.
			Assert.Contains("CCSprite ResGUI/Textures/bg-02", o.Substring(o.LastIndexOf("> show")));
		}

		[Fact]
		public void MusicFollowsTheScreenAndTheSoundSetting()
		{
			const string P = "AppDelegate/gui/Playing/";
			// Goes from Home to the first level of stage 1. Music is turned off on Home, turned
			// back on from the pause popup, and then the popup's back button leads to
			// choose-level.
			Play(null, "wait 5\nclick AppDelegate/gui/Home/toggleMusic\ntouch 568 195\nwait 3\n" +
				"click AppDelegate/gui/ChooseLevel/stagesScroller/stageSlots0/btnScript\nwait 1\n" +
				"click AppDelegate/gui/ChooseLevel/levelsDialog/slots0/btnScript\nwait 3\nclick " + P + "btnPause\nwait 1\n" +
				"click " + P + "popPause/btnMusic\nwait 1\nclick " + P + "popPause/btnBack\nwait 3\n", out var o);
			// Keeps only the lines that start with "Audio: " and strips that 7-character prefix.
			var audio = o.Split('\n').Where(l => l.StartsWith("Audio: ")).Select(l => l.Substring(7));
			// Compares the whole sequence, so the order and the number of audio calls both matter;
			// one extra volume call fails the test.
			Assert.Equal(new[] { "music volume 0", "play music Bgm/home", "music volume 0.3",   // Home
				"music volume 0",                                           // sound off on Home
				"play music Bgm/loop1",                                     // level 1 (stage 1), still silent
				"music volume 1",                                           // sound on in the pause popup
				"play music Bgm/home", "music volume 0.3" },                // back on choose-level
				audio);
		}

		[Fact]
		public void WindowIsTheScreenAndTheMapTakesTheNormalLayout()
		{
			Play("{\"isUnlimitedEnergy\":true}", "wait 3\ncall TestLevels.StartTest\nwait 3\nshow\n", out var o);
			// At 1136x640 the window is the screen itself, and the background is centred at half
			// of it, (568,320).
			Assert.Contains("Appdelegate resetResolution: 1136x640", o);
			Assert.Contains("node     CCSprite ResGUI/Textures/bg-01 at (568,320)", o);
			Assert.Contains("node     CCSprite Textures/bg-bottom.png at (568,120)", o);   // normal: (200 - 80) * 1; pad: 200 - 30
		}

		[Fact]
		public void QuittingSavesTheRegeneratedEnergy()
		{
			// The round-trip "o" format is written so the game can parse it. One unit of energy
			// stamped two hours ago must read as a full 5.
			var time = DateTime.UtcNow.AddHours(-2).ToString("o");
			var run = Play("{\"energyNum\":1,\"energyTime\":\"" + time + "\"}", "wait 5\ntouch 568 195\nwait 3\nshow\nquit\n", out var o);
			Assert.Contains("infoBar/barEnergyText \"5\"", o);
			// Quit must write the regenerated count, not the 1 that was loaded.
			Assert.Contains("\"energyNum\":5", run.ReadData("save.json"));
		}

		// ---- rules, in-process ----

		// The game's AppDelegate with an empty scene instead of the game's (as examples/Shared).
		class TestApp : AppDelegate
		{
			/// <summary>
			/// Set at each launch; in-process tests add their nodes to it.
			/// </summary>
			public static CCScene scene;
			/// <summary>
			/// Replaces the game's launch: it binds the director to the view and presents an empty
			/// scene, so no game screen runs during a test.
			/// </summary>
			public override void applicationDidFinishLaunching()
			{
				CCDirector.Reset();
				_director = CCDirector.sharedDirector;
				_director.view = _view;
				_director.presentScene(scene = new CCScene());
			}
		}

		/// <summary>
		/// Sets the resolution before the AppDelegate is created so that its launch sees that size.
		/// One 1/60 s step then lets the component start, and the tests rely on that for
		/// TestApp.scene.
		/// </summary>
		static TestApp Start(int width = 1136, int height = 640)
		{
			Engine.Reset();
			Screen.SetResolution(width, height, true);
			var app = new GameObject("AppDelegate").AddComponent<TestApp>();
			Engine.Step(1f / 60);
			return app;
		}

		static void Step(float seconds)
		{
			// Rounds to whole frames: 0.5 s gives 30 steps, 0.4 s gives 24 and 0.2 s gives 12.
			for (int i = Mathf.RoundToInt(seconds * 60); i > 0; i--)
				Engine.Step(1f / 60);
		}

		[Fact]
		public void SoundsSetVolumesByMusicAndSetting()
		{
			var audio = SimpleAudioEngine.sharedEngine;
			try
			{
				// Setting is static and shared with other tests, so the finally block puts sound
				// back on.
				Setting.IsSoundOn = true;
				Sounds.PlayBgmLoop(3);
				Assert.Equal(("Bgm/loop3", 1f), (audio.backgroundMusic, audio.backgroundMusicVolume));
				Sounds.PlayBgmHome();
				Assert.Equal(("Bgm/home", 0.3f), (audio.backgroundMusic, audio.backgroundMusicVolume));
				Setting.IsSoundOn = false;
				Sounds.UpdateSounds();
				// With sound off, UpdateSounds zeroes both the effects and the music volume.
				Assert.Equal((0f, 0f), (audio.effectsVolume, audio.backgroundMusicVolume));
				Sounds.PlayBgmLoop(1);
				// A loop started while sound is off stays silent instead of taking its usual
				// volume of 1.
				Assert.Equal(0f, audio.backgroundMusicVolume);
				Setting.IsSoundOn = true;
				Sounds.UpdateSounds();
				Assert.Equal((1f, 1f), (audio.effectsVolume, audio.backgroundMusicVolume));
			}
			finally { Setting.IsSoundOn = true; }
		}

		[Fact]
		public void WindowHeightIsCappedAt1200AndTheMapLayoutFollowsTheAspect()
		{
			// ResetMap is private and static, so it is called by reflection with no target and no
			// arguments.
			var resetMap = typeof(PMap).GetMethod("ResetMap", BindingFlags.NonPublic | BindingFlags.Static);
			// 2048x1536 is capped to a 1200 height and keeps its 4:3 aspect (2048 × 1200 / 1536 =
			// 1600), which gives the pad layout; 960x640 and 1136x640 are kept as they are and
			// give the normal layout.
			foreach (var (w, h, win, layout) in new[] { (2048, 1536, new Vector2(1600, 1200), PMap.kAspectType.pad),
				(960, 640, new Vector2(960, 640), PMap.kAspectType.normal), (1136, 640, new Vector2(1136, 640), PMap.kAspectType.normal) })
			{
				var app = Start(w, h);
				app.resetResolution(Screen.width, Screen.height, true);
				Assert.Equal(win, CCDirector.sharedDirector.winSize);
				// The dirty flag is set before every invoke; the loop relies on ResetMap
				// recomputing AspectType for each size.
				PMap.IsMapDirty = true;
				resetMap.Invoke(null, null);
				Assert.Equal(layout, PMap.AspectType);
			}
		}

		[Fact]
		public void PauseAndQuitPostAppExit()
		{
			Start();
			int posted = 0;
			var observer = new object();
			// The observer object is the key for removeObserver, so the finally block detaches
			// this counter even when an assertion fails.
			NSNotificationCenter.defaultCenter.addObserver(observer, n => posted++, AppDelegate.EVENT_APP_EXIT);
			try
			{
				// Resuming posts nothing, pausing posts once, and quitting posts once more.
				Engine.Pause(false);
				Assert.Equal(0, posted);
				Engine.Pause(true);
				Assert.Equal(1, posted);
				Engine.Quit();
				Assert.Equal(2, posted);
			}
			finally { NSNotificationCenter.defaultCenter.removeObserver(observer); }
		}

		[Fact]
		public void SwipeReportsTheDirectionOfALongDragOnly()
		{
			Start();
			var swipe = new GameObject("Swipe").AddComponent<SwipeController>();
			var seen = new System.Collections.Generic.List<string>();
			swipe.addHandleSwipeDelegate(d => seen.Add(d.ToString()));
			// Each drag starts at the centre and takes three frames: began, moved halfway, ended.
			// The last drag, 100 px, must report nothing; (300,40) still counts as right and
			// (-40,300) as up.
			foreach (var delta in new[] { new Vector2(300, 40), new Vector2(-300, 0), new Vector2(-40, 300), new Vector2(0, -300), new Vector2(100, 0) })
			{
				var from = new Vector2(568, 320);
				Input.AddTouch(from, TouchPhase.Began);
				Engine.Step(1f / 60);
				Input.AddTouch(from + delta / 2, TouchPhase.Moved);
				Engine.Step(1f / 60);
				Input.AddTouch(from + delta, TouchPhase.Ended);
				Engine.Step(1f / 60);
			}
			Assert.Equal(new[] { "right", "left", "up", "down" }, seen);
		}

		[Fact]
		public void OneShotTouchFiresOnceThenLetsTouchesThroughByPriority()
		{
			Start();
			var background = new CCNode { contentSize = CCDirector.sharedDirector.winSize };
			// A 200x100 node centred in the window, over the full-window background, so every tap
			// at (568,320) hits both.
			var button = new CCNode { contentSize = new Vector2(200, 100), anchorPoint = new Vector2(0.5f, 0.5f), position = new Vector2(568, 320) };
			TestApp.scene.addChild(background);
			TestApp.scene.addChild(button);
			var log = "";
			BBUITouch.AddTouchEndToNode(background, () => log += "bg ").touchPriority = BBUITouchPriority.L2.TH_PRT_BG;
			BBUIOneShotEndTouch.AddTouchEndToNode(button, () => log += "shot ", BBUITouchPriority.L2.TH_PRT_BTN);
			for (int i = 0; i < 3; i++)
			{
				Input.AddTouch(new Vector2(568, 320), TouchPhase.Began);
				Engine.Step(1f / 60);
				Input.AddTouch(new Vector2(568, 320), TouchPhase.Ended);
				Engine.Step(1f / 60);
			}
			// The first tap goes to the one-shot button only; after that the button takes no
			// touches and the next two taps reach the background.
			Assert.Equal("shot bg bg ", log);

			// a button hidden while held takes the next touch once shown again.
			var held = BBUITouch.AddTouchEndToNode(button, () => log += "held ");
			held.touchPriority = BBUITouchPriority.L2.TH_PRT_BTN;
			log = "";
			foreach (bool hide in new[] { true, false })
			{
				Input.AddTouch(new Vector2(568, 320), TouchPhase.Began);
				Engine.Step(1f / 60);
				// The first tap hides the button between began and ended, which loses that tap,
				// including for the background. The button is shown again before the second tap,
				// which it then takes.
				held.visible = !hide;
				Input.AddTouch(new Vector2(568, 320), TouchPhase.Ended);
				Engine.Step(1f / 60);
				held.visible = true;
			}
			Assert.Equal("held ", log);
		}

		[Fact]
		public void TmpLabelUnderlayOffsetReadsBackInUiUnits()
		{
			Start();
			var label = new TmpLabel("0", "ResGUI/TMProFonts/SAF SDF", 24);
			label.underlayOffsetX = 2;
			label.underlayOffsetY = -1.5f;
			// The values are set and read back within 4 decimal places, so whatever unit is kept
			// internally must convert back to the value that was set.
			Assert.Equal(2f, label.underlayOffsetX, 4);
			Assert.Equal(-1.5f, label.underlayOffsetY, 4);
		}

		[Fact]
		public void SavedDatesAndVectorsReadBackUnderAnotherCulture()
		{
			var culture = CultureInfo.CurrentCulture;
			var data = Environment.GetEnvironmentVariable("PLAYER_DATA");
			// A temporary PLAYER_DATA folder keeps these writes out of other tests' data; the
			// original value is restored in the finally block.
			Environment.SetEnvironmentVariable("PLAYER_DATA", Directory.CreateTempSubdirectory("piggy-misc-").FullName);
			var when = new DateTime(2026, 3, 25, 22, 0, 0);
			try
			{
				CultureInfo.CurrentCulture = new CultureInfo("en-US");
				Setting.LastOpenAlertTime = when;
				Setting.SaveSetting();
				// The chained assignment gives all three saved times the same value.
				Save.Instance.energyTime = Save.Instance.lastLeafAdTime = Save.Instance.lastEnergyAdTime = when;
				Save.Instance.writeSave();
				// Everything is saved under en-US and loaded under de-DE, whose decimal separator
				// and date format differ.
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				Setting.LoadSetting();
				Save.Instance.loadSave();
				Assert.Equal(new[] { when, when, when, when },
					new[] { Setting.LastOpenAlertTime, Save.Instance.energyTime, Save.Instance.lastLeafAdTime, Save.Instance.lastEnergyAdTime });
				// A string with dot decimals must still parse under de-DE.
				Assert.Equal(new Vector2(1.5f, -2.25f), PUtils.Vector2FromString("(1.5,-2.25)"));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
				Environment.SetEnvironmentVariable("PLAYER_DATA", data);
			}
		}

		[Fact]
		public void TimerHelpersPauseResumeAndStopAHierarchy()
		{
			Start();
			var box = new CCNode();
			var mover = new CCNode();
			box.addChild(mover);
			TestApp.scene.addChild(box);
			// CCMoveBy moves 200 px over 2 s, which is 100 px/s, so 0.5 s should give about 50 px;
			// the 40–60 range allows for frame timing.
			mover.runAction(new CCMoveBy(2, new Vector2(200, 0)));
			Step(0.5f);
			float x = mover.position.x;
			Assert.InRange(x, 40, 60);
			// The timers are paused on the parent, and the child must stop too.
			box.PauseTimersForHierarchy();
			Step(1);
			Assert.Equal(x, mover.position.x);
			box.ResumeTimersForHierarchy();
			Step(0.5f);
			Assert.InRange(mover.position.x, x + 40, x + 60);
			x = mover.position.x;
			// After stopping, the move must not continue, even after another second.
			box.StopTimersForHierarchy();
			Step(1);
			Assert.Equal(x, mover.position.x);
		}

		[Fact]
		public void UtilsAsynCountsNoPausedTime()
		{
			Start();
			string fired = "";
			try
			{
				UtilsAsyn.Pause = true;
				// Both timers are queued while paused, and the 2 s (120 frames) of pause must
				// count toward neither.
				UtilsAsyn.ExecuteAfterSeconds(1, () => fired += "seconds ");
				UtilsAsyn.ExecuteAfterFrames(30, () => fired += "frames ");
				Step(2);
				Assert.Equal("", fired);
				UtilsAsyn.Pause = false;
				Step(0.4f);
				Assert.Equal("", fired);
				// 24 + 12 = 36 unpaused frames have passed, which reaches the 30 frames, while 0.6
				// s is still short of 1 s.
				Step(0.2f);
				Assert.Equal("frames ", fired);
				// 1.1 s of unpaused time reaches the one-second timer.
				Step(0.5f);
				Assert.Equal("frames seconds ", fired);
			}
			finally { UtilsAsyn.Pause = false; }
		}
	}
}
