/*
 * Checks start-up, the Home screen, the ad stack, cross-promotion and the rate alert. The Player
 * runs are given a web folder: either the repo's stubs/web or one built by Web from PATH=TEXT
 * pairs. Their output is split into "show" dumps by Show. The in-process tests empty every static
 * ad registry with FreshAds, and Cached seeds an Ads cache folder with a chosen age before an
 * AdsManager is created. Loaded and HomeUp build on Cached. Dispose empties the registries again
 * and restores PLAYER_DATA, so no ad state carries into the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BBGamelib;
using UnityEngine;
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.logic.data;
using valvidor.piggy.carrot.logic.home;
using VALVIDOR.Ads2;
using Xunit;

namespace Tests
{
	// Start-up and Home; ads, cross-promotion, rate alert and analytics.
	[Collection("InProcess")]
	public class HomeAndAdsTests : IDisposable
	{
		static readonly string PlayerData = Environment.GetEnvironmentVariable("PLAYER_DATA");
		public void Dispose() { FreshAds(); Environment.SetEnvironmentVariable("PLAYER_DATA", PlayerData); }

		/// <summary>
		/// H prefixes every Home widget path.
		/// </summary>
		const string H = "AppDelegate/gui/Home/", Debug = "{\"IsAdsDebugMode\":true}";   // a settings file lacking keys
		/// <summary>
		/// Path prefixes inside a web folder: Server holds the ad setting files and Task the
		/// cross-promotion task files.
		/// </summary>
		const string Server = "ads.example/ads/hungry_piggy_carrot/debug/", Task = "tasks.example/task-pub-v5/";
		/// <summary>
		/// The repo's own stub web folder. Served and the new-game test read files from it to build
		/// their own folders.
		/// </summary>
		static readonly string Stub = Path.Combine(PlayerRun.RepoRoot, "stubs/web") + "/";

		static PlayerRun Play(string setting, string script, out string o, string web = null, PlayerRun run = null, string lang = null)
		{
			// Passing an earlier run reuses its data folder, which is how the tests check what
			// survives a restart.
			run = run ?? new PlayerRun();
			if (setting != null)
				File.WriteAllText(Path.Combine(run.dataDir, "seting.json"), setting);
			o = run.Run(script, web, lang);
			Assert.DoesNotMatch(@"\wException", o);   // ("Hit Exception:" is HomeAdLoader's own line)
			return run;
		}

		// A web folder of the test's own, from PATH=TEXT pairs.
		static string Web(params string[] files)
		{
			// The trailing slash lets callers join paths by plain concatenation.
			var dir = Directory.CreateTempSubdirectory("piggy-web-").FullName + "/";
			// The split is limited to two parts, so file text may itself contain '='.
			foreach (var f in files.Select(f => f.Split('=', 2)))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(dir + f[0]));
				File.WriteAllText(dir + f[0], f[1]);
			}
			return dir;
		}

		/// <summary>
		/// Copies a stub file into a Web pair and appends more rows, so a test can add bad lines to
		/// real settings.
		/// </summary>
		static string Served(string file, string more = "") { return Server + file + "=" + File.ReadAllText(Stub + Server + file) + more; }

		/// <summary>
		/// Index 0 is the output before the first show, and n is the dump of the nth show.
		/// </summary>
		static string Show(string o, int n) { return o.Split("> show")[n]; }

		// ---- start-up and Home, through the Player ----

		[Fact]
		public void StartLoadsAdSettingsFromServerCacheOrResources()
		{
			// From the stub server, the loading bar is still up at 2.5 s and Home is up 3 s later.
			// The settings and ad files are left in the data folder.
			var run = Play(null, "wait 2.5\nshow\nwait 3\nshow\n", out var o, "stubs/web");
			Assert.Contains("gui AppDelegate/gui/LoadingPage/loadingBar", Show(o, 1));
			Assert.Contains("node   Home", Show(o, 2));
			Assert.NotNull(run.ReadData("seting.json"));
			Assert.Contains("admob_banner_server", run.ReadData("Ads/ad_key_setting.txt"));
			// Same data folder but no web: the fresh cache is used, so Home is already up at the
			// first show.
			Play(null, "wait 2.5\nshow\n", out o, null, run);   // the cache: Home at once
			Assert.Contains("node   Home", Show(o, 1));

			// With no web folder every download fails. Debug mode writes the failure on the
			// loading page, and no cache stamp (ads.dat) is written.
			run = Play(Debug, "wait 2.5\nshow\nwait 3\nshow\n", out o);   // ads debug mode: the errors on the page
			Assert.Contains("errorTxt \"Failed to load 'ad_platform_setting.dat' from server, responseCode = 0", Show(o, 1));
			Assert.Contains("node   Home", Show(o, 2));
			Assert.Null(run.ReadData("Ads/ads.dat"));
		}

		[Fact]
		public void HomeDropsTitleAndCharactersAndPlayOpensChooseLevel()
		{
			Play(Debug, "wait 6\nshow\ntouch 100 100\nwait 1\nshow\ntouch 568 195\nwait 0.3\nshow\nwait 1\nshow\n", out var o);
			Assert.Contains("home-title-top.png at (568,487)", Show(o, 1));
			Assert.Contains("end_02.png at (648,422)", Show(o, 1));
			Assert.Contains("[AdPlacement showBanner] 'banner_home', ad '", o);
			Assert.Contains("[AdPlacement load] 'video_levels'", o);
			Assert.Contains("node   Home", Show(o, 2));
			// Splitting gives two parts, so "start clicked!" appears exactly once. The earlier
			// touch at (100,100) did not start the game.
			Assert.Equal(2, o.Split("start clicked!").Length);             // not by the touch beside it
			Assert.Contains("gui AppDelegate/gui/Loading", Show(o, 3));
			Assert.Contains("node   ChooseLevel", Show(o, 4));
		}

		[Fact]
		public void MusicToggleSavesTheSettingThatHoldsAfterARestart()
		{
			var run = Play(null, "wait 5\nclick " + H + "toggleMusic\n", out var o);
			// Turning music off logs volume 0 and saves IsSoundOn false.
			Assert.EndsWith("Audio: music volume 0\n", o);
			Assert.Contains("\"IsSoundOn\":false", run.ReadData("seting.json"));
			Play(null, "wait 5\nshow\nclick " + H + "toggleMusic\n", out o, null, run);
			// After the restart the music stays off until toggled, and the toggle then brings it
			// back to 0.3.
			Assert.DoesNotContain("music volume 0.3", Show(o, 0));
			Assert.EndsWith("Audio: music volume 0.3\n", o);
			Assert.Contains("\"IsSoundOn\":true", run.ReadData("seting.json"));
		}

		[Fact]
		public void DebugButtonTurnsAdsDebugModeOnAtTheThirdClick()
		{
			const string click = "click " + H + "btnDebug\n";
			// Two clicks leave debug mode off, while three turn it on.
			var run = Play(null, "wait 5\n" + click + click, out var o);
			Assert.Contains("\"IsAdsDebugMode\":false", run.ReadData("seting.json"));
			run = Play(null, "wait 5\n" + click + click + click, out o, "stubs/web");
			Assert.Contains("\"IsAdsDebugMode\":true", run.ReadData("seting.json"));
			// In debug mode the next start shows the loading page even though a fresh cache
			// exists. A single click afterwards turns debug mode off.
			Play(null, "wait 2.5\nshow\nwait 3\n" + click, out o, null, run);
			Assert.Contains("gui AppDelegate/gui/LoadingPage", Show(o, 1));   // not the cache
			Assert.Contains("\"IsAdsDebugMode\":false", run.ReadData("seting.json"));
		}

		// ---- ads, cross-promotion and the rate alert, through the Player ----

		[Fact]
		public void AdSettingsSkipBadRowsAndLocalizeGroups()
		{
			// The platform file is DES-encrypted with the manager's key, like the server's. The
			// Mopub row and the appended duplicate and Popup group rows are reported and skipped.
			var platforms = AdsUtils.DESEncrypt("platform,appId\nAdmob,app-a\nMopub,1\nUnityAds,app-u\n", AdsManager.AdEncryptKey);
			// The zh_CN locale makes groups localize to ChineseSimplified, so the video group
			// takes the ads of video_zh. The platform file is cached exactly as downloaded.
			var run = Play(Debug, "wait 5\n", out var o, Web(Server + "ad_platform_setting.dat=" + platforms,   // no key file: Resources'
				Served("ad_group_setting.txt", "video,Dup,Video,admob_video\nweird,W,Popup,admob_banner\n"), Served("ad_placement_setting.txt")), null, "zh_CN.UTF-8");
			Assert.Contains("Failed to load 'ad_key_setting.txt' from server, responseCode = 404", o);
			Assert.Contains("Warning: [AdPlatformSetting ParseCsv] platform Mopub is not support.", o);
			Assert.Contains("Warning: [AdGroupSetting ParseCsv] line 5: id video is duplicated.", o);
			Assert.Contains("Warning: [AdGroupSetting ParseCsv] line 6: Popup is not a member", o);
			Assert.Contains("loading 'ca-app-pub-0000000000000000/0000000000'", o);
			Assert.Contains("[UnityAds Init] app-u", o);
			Assert.DoesNotContain("[IronSrc Init]", o);
			Assert.Contains("[AdGroupSetting Localize] ChineseSimplified", o);
			Assert.Contains("group 'video', ad 'unityads_video'", o);       // video_zh's ads
			Assert.Equal(platforms, run.ReadData("Ads/ad_platform_setting.dat"));
		}

		[Fact]
		public void NewGameButtonFollowsTheCrossPromotionTask()
		{
			Play(null, "wait 5\nshow\n", out var o);
			Assert.DoesNotContain(H + "btnNewGame", o);
			// Task file named for this app, with an image that is downloaded into the data
			// folder's task directory and a url opened on click.
			var web = Web(Task + "task-googleplay-com.example.piggy3.json={\"sid\":\"s1\",\"img\":\"img/s.png\",\"url\":\"https://example.com/s\"}");
			Directory.CreateDirectory(web + Task + "img");
			File.Copy(Stub + Task + "img/newgame-banner.png", web + Task + "img/s.png");
			var run = Play(null, "wait 5\nshow\nclick " + H + "btnNewGame/selfBtn\n", out o, web);
			Assert.Contains(H + "btnNewGame/mask", Show(o, 1));
			Assert.Contains("Analytics: GoNewgame From=Home\ngotoNewGame:https://example.com/s", o);
			Assert.NotNull(run.ReadData("task/s.png"));

			// a new task for another app drops the cached one; so does one whose exceptions name this app.
			Play(null, "wait 5\nshow\n", out o, Web(Task + "task-googleplay.json={\"sid\":\"s2\",\"img\":\"x\",\"url\":\"u\",\"apps\":[\"^com\\\\.other$\"]}"), run);
			Assert.DoesNotContain(H + "btnNewGame", Show(o, 1));
			Assert.Null(run.ReadData("task/task-googleplay.json"));
			Assert.Null(run.ReadData("task/s.png"));
			// A task whose exceptions match this app is ignored before its image is loaded.
			Play(null, "wait 5\n", out o, Web(Task + "task-googleplay.json={\"sid\":\"s3\",\"img\":\"x\",\"url\":\"u\",\"exceptions\":[\"piggy3\"]}"), run);
			Assert.Contains("Hit Exception:piggy3", o);
			Assert.DoesNotContain("Loading Image", o);
		}

		[Fact]
		public void RateAlertOpensInTheSystemLanguageUntilAccepted()
		{
			const string enter = "wait 5\ntouch 568 195\nwait 3\nshow\n";
			// A Chinese locale shows the Chinese text only. Accepting logs the event, opens the
			// store and saves AlreadyOpenAlert, so the next run with the same data shows no alert.
			var run = Play(null, enter + "click AppDelegate/gui/Alert/OK\n", out var o, null, null, "zh_CN.UTF-8");
			Assert.Contains("gui AppDelegate/gui/Alert/txtCn", Show(o, 1));
			Assert.DoesNotContain("txtEn", Show(o, 1));
			Assert.Contains("Analytics: OnRateAlertGo\ngotoAppStore", o);
			Assert.Contains("\"AlreadyOpenAlert\":true", run.ReadData("seting.json"));
			Play(null, enter, out o, null, run, "zh_CN.UTF-8");
			Assert.DoesNotContain("gui AppDelegate/gui/Alert", Show(o, 1));
			// A fresh run in an English locale shows the English text.
			Play(null, enter, out o, null, null, "en_US.UTF-8");
			Assert.Contains("gui AppDelegate/gui/Alert/txtEn", Show(o, 1));
		}

		[Fact]
		public void AnalyticsLogsTheGamesEventsWithTheirParameters()   // the store's and a failed game's: StoreTests, PlayingTests
		{
			const string C = "click AppDelegate/gui/ChooseLevel/";
			var run = new PlayerRun();
			// Level 1 already won, so stage 1 and its second level can be reached and played in
			// the script.
			File.WriteAllText(Path.Combine(run.dataDir, "save.json"), "{\"scores\":{\"0\":10000}}");
			Play(null, "wait 5\nclick " + H + "btnNewGame/selfBtn\ntouch 568 195\nwait 3\nclick AppDelegate/gui/Alert/OK\n" + C +
				"stagesScroller/stageSlots0/btnScript\nwait 1\n" + C + "levelsDialog/slots1/btnScript\nwait 3\n" +
				"touch 481 297\nwait 0.3\ntouch 655 210\nwait 6\n", out var o, "stubs/web", run);
			// Substring(11) removes the "Analytics: " prefix. app_open is filtered out, and the
			// remaining events must come in exactly this order.
			Assert.Equal(new[] { "GoNewgame From=Home", "OnRateAlertOpen", "OnRateAlertGo", "GamePlay level=1", "GameWin level=1 score=3" },
				o.Split('\n').Where(l => l.StartsWith("Analytics: ") && l != "Analytics: app_open").Select(l => l.Substring(11)));
		}

		// ---- rules, in-process ----

		static void FreshAds()
		{
			// Replaces every static registry and hides any banner, so settings, platforms, loaders
			// and placements from one test never reach the next.
			AdPlatformSetting.Settings = new utHash<kAdPlatform, AdPlatformSetting>();
			AdKeySetting.Settings = new utHash<string, AdKeySetting>();
			AdGroupSetting.Settings = new utHash<string, AdGroupSetting>();
			AdPlacementSetting.Settings = new utHash<string, AdPlacementSetting>();
			AdPlatform.Platforms = new utHash<kAdPlatform, AdPlatform>();
			AdGroupLoader.Loaders = new utHash<string, AdGroupLoader>();
			AdPlacement.Placements = new utHash<string, AdPlacement>();
			AdPlacement.HideBanner();
		}

		static void Run(float seconds)
		{
			// Steps the engine at 60 frames per simulated second. The loop count truncates, so 0.2
			// s is 12 steps.
			for (int i = 0; i < seconds * 60; i++)
				Engine.Step(1f / 60);
		}

		// A fresh engine whose AdsManager finds in its cache (PLAYER_DATA/Ads) these files, written minutes ago.
		static AdsManager Cached(double minutes, string platforms, string keys = null)
		{
			Engine.Reset();
			FreshAds();
			var dir = Directory.CreateTempSubdirectory("piggy-ha-").FullName;
			Environment.SetEnvironmentVariable("PLAYER_DATA", dir);
			// The cache is stamped minutes ago in sortable format. The group and placement files
			// are always present, while a null platform or key text leaves that file out.
			var texts = new Dictionary<string, string> { ["ads.dat"] = "{\"cacheTime\":\"" + DateTime.UtcNow.AddMinutes(-minutes).ToString("s") + "\"}",
				["ad_platform_setting.dat"] = platforms == null ? null : AdsUtils.DESEncrypt(platforms, AdsManager.AdEncryptKey), ["ad_key_setting.txt"] = keys,
				["ad_group_setting.txt"] = "id,name,type,a\nbanner,B,Banner,ban\ninter,I,Interstitial,int\nvideo,V,Video,vid\n",
				["ad_placement_setting.txt"] = "id,enableRate,groupId\nbanner_home,1,banner\nhalf,0.5,inter\nfull,1,inter\noff,0,inter\nvideo_levels,1,video\nvideo_game,1,video\n" };
			Directory.CreateDirectory(dir + "/Ads");
			foreach (var t in texts.Where(t => t.Value != null))
				File.WriteAllText(dir + "/Ads/" + t.Key, t.Value);
			// Debug logging is turned on before the manager is created.
			AdDebug.IsEnable = true;
			return new GameObject("AdsManager").AddComponent<AdsManager>();
		}

		static AdsManager Loaded()
		{
			// A one-minute-old cache with Admob and keys ban, int and vid, one for each group, so
			// every placement can load.
			var am = Cached(1, "platform,appId\nAdmob,app\n", "id,platform,type,key\nban,Admob,Banner,kb\nint,Admob,Interstitial,ki\nvid,Admob,Video,kv\n");
			Assert.True(am.loadFromCache());
			return am;
		}

		static string[] Ids<T>(utHash<string, T> settings) { return settings.Keys.OrderBy(k => k).ToArray(); }

		[Fact]
		public void CsvParsersSkipTheHeaderAndBadRowsAndGroupsLocalize()
		{
			FreshAds();
			// The first line is a header and is skipped. Only Admob survives: Mopub is
			// unsupported, and UnityAds and Facebook have no appId.
			AdPlatformSetting.LoadSettings("IronSrc,header\nAdmob,app\nMopub,x\nUnityAds,\nFacebook\n");
			Assert.Equal(new[] { kAdPlatform.Admob }, AdPlatformSetting.Settings.Keys);
			// Only b1 and v2 are kept. The first b1 wins over its duplicate. The IronSrc, Mopub,
			// Popup, empty-key and short rows are dropped, while lowercase "admob" and "video" are
			// accepted.
			AdKeySetting.LoadSettings("h\nb1,Admob,Banner,k1\nb1,Admob,Video,k2\ni1,IronSrc,Banner,k\nm1,Mopub,Banner,k\nv1,admob,Popup,k\nv2,admob,video,k6\ne1,Admob,Banner,\ns,Admob,Banner\n");
			Assert.Equal(new[] { "b1", "v2" }, Ids(AdKeySetting.Settings));
			Assert.Equal("k1", AdKeySetting.Settings["b1"].key);
			// In a group, the blank, unknown and repeated key ids are dropped. A second "banner"
			// row, a group left with no keys and a Popup group are all dropped.
			AdGroupSetting.LoadSettings("h\nbanner,B,Banner,b1, ,nope,b1\nbanner,B,Banner,v2\nempty,E,Video,nope,\nodd,O,Popup,b1\nvideo,V,Video,v2\nvideo_zh,V,Video,b1,v2\n");
			Assert.Equal(new[] { "banner", "video", "video_zh" }, Ids(AdGroupSetting.Settings));
			Assert.Equal(new[] { "b1" }, AdGroupSetting.Settings["banner"].adKeyIds);
			// The first "home" row wins. A non-numeric rate reads as 0 and an empty id is dropped.
			// Sorted, the ids bad, home and lost have rates 0, 1 and 0.5.
			AdPlacementSetting.LoadSettings("h\nhome,1,banner\nhome,0,banner\nlost,0.5,nothere\nbad,x,video\n,1,banner\n");
			Assert.Equal(new[] { "bad", "home", "lost" }, Ids(AdPlacementSetting.Settings));   // a group may be missing
			Assert.Equal(new[] { 0f, 1f, 0.5f }, Ids(AdPlacementSetting.Settings).Select(id => AdPlacementSetting.Settings[id].enableRate));

			// With no localized group for Traditional Chinese, "video" keeps its own keys.
			// Simplified swaps in the keys of video_zh.
			AdGroupSetting.Localize(SystemLanguage.ChineseTraditional);   // no X_tw groups
			Assert.Equal(new[] { "v2" }, AdGroupSetting.Settings["video"].adKeyIds);
			AdGroupSetting.Localize(SystemLanguage.ChineseSimplified);
			Assert.Equal(new[] { "b1", "v2" }, AdGroupSetting.Settings["video"].adKeyIds);
		}

		[Fact]
		public void PlatformSettingsRoundTripThroughDes()
		{
			const string csv = "platform,appId\nAdmob,ca-app-pub-1~2\n";
			var text = AdsUtils.DESEncrypt(csv, AdsManager.AdEncryptKey);
			Assert.Equal(csv, AdsUtils.DESDecrypt(text, AdsManager.AdEncryptKey));
		}

		[Fact]
		public void CacheServesForThirtyMinutesAndMissingFilesComeFromResources()
		{
			// A 31-minute-old cache is refused and a 29-minute-old one is used, so the limit lies
			// between the two. The key file missing from the cache comes from Resources.
			var am = Cached(31, "platform,appId\nAdmob,cached\n");
			Assert.False(am.loadFromCache());
			am = Cached(29, "platform,appId\nAdmob,cached\n");
			Assert.True(am.loadFromCache());
			Assert.Equal("cached", AdPlatform.Platforms[kAdPlatform.Admob].appId);
			Assert.Equal("ca-app-pub-0000000000000000/0000000000", AdKeySetting.Settings["admob_banner"].key);   // Resources
			am = Cached(0, null);
			// Without the ads.dat stamp the cache is refused even when it is fresh.
			File.Delete(Environment.GetEnvironmentVariable("PLAYER_DATA") + "/Ads/ads.dat");
			Assert.False(am.loadFromCache());
		}

		[Fact]
		public void PlacementsLoadShowReloadAndStop()
		{
			var am = Loaded();
			var changed = new List<bool>();
			var events = new List<string>();
			am.subscribePlacementChangedEvent("video_levels", e => changed.Add(e.available));
			am.subscribePlacementVideoOpenEvent("video_levels", e => events.Add("open " + e.adId));
			am.subscribePlacementVideoRewardedEvent("video_levels", e => events.Add("reward " + e.rewardAmount));
			am.subscribePlacementVideoClosedEvent("video_levels", e => events.Add("close"));
			Assert.False(am.isPlacementReady("video_levels"));
			am.loadPlacement("video_levels");
			// Loading takes a few frames, so the placement becomes ready only after stepping.
			Run(0.2f);
			Assert.True(am.isPlacementReady("video_levels"));
			am.showVideo("video_levels");
			Run(0.5f);
			Assert.Equal(new[] { "open vid", "reward 1", "close" }, events);
			Assert.True(am.isPlacementReady("video_levels"));   // loaded again
			// Ready after the load, not ready once shown, and ready again after the automatic
			// reload.
			Assert.Equal(new[] { true, false, true }, changed);
			// After stopping, no further change events arrive even while another video plays.
			am.stopPlacement("video_levels");
			am.showVideo("video_game");
			Run(0.5f);
			Assert.Equal(3, changed.Count);

			// a banner asked for before it has loaded shows when it arrives; hidden, it stays hidden.
			var showing = typeof(AdPlacement).GetField("_showingBannerAdId", BindingFlags.NonPublic | BindingFlags.Static);
			am.showBanner("banner_home");
			Assert.Null(showing.GetValue(null));
			Run(0.2f);
			Assert.Equal("ban", showing.GetValue(null));
			am.hideBanner();
			Run(0.2f);
			Assert.Null(showing.GetValue(null));
		}

		[Fact]
		public void InterstitialsRollTheirEnableRate()
		{
			var am = Loaded();
			am.loadPlacement("half");
			// Seeded, so the 0.5-rate roll is repeatable. About half of 100 tries show, with 0.2 s
			// between tries for the interstitial to reload.
			UnityEngine.Random.InitState(7);
			int half = 0;
			for (int i = 0; i < 100; i++, Run(0.2f))
				half += am.showInterstitial("half") ? 1 : 0;
			Assert.InRange(half, 35, 65);
			Assert.True(am.showInterstitial("full"));
			// Rate 0 disables the placement, so it never shows.
			Assert.False(am.isPlacementEnable("off"));
			Assert.False(am.showInterstitial("off"));
		}

		[Fact]
		public void IronSrcReloadsAClosedInterstitialAndReplacesALoadedBanner()
		{
			// The IronSrc interstitial is loaded again by the platform once it closes.
			var am = Cached(1, "platform,appId\nIronSrc,app\n", "id,platform,type,key\nint,IronSrc,Interstitial,ki\n");
			Assert.True(am.loadFromCache());
			am.loadPlacement("full");
			Run(0.2f);
			Assert.True(am.showInterstitial("full"));
			Run(0.5f);
			Assert.True(am.isPlacementReady("full"));       // asked for again once closed

			var iron = AdPlatform.Platforms[kAdPlatform.IronSrc];
			iron.loadAd("b1", kAdType.Banner);
			Run(0.2f);
			// With b1 loaded, showing b2 fails at first. After a few frames b2 has been loaded in
			// place of b1.
			Assert.False(iron.showBanner("b2"));
			Run(0.2f);
			Assert.True(iron.isAdReady("b2", kAdType.Banner));
		}

		[Fact]
		public void FacebookAdsLoadAgainAfterATimeout()
		{
			var am = Cached(1, "platform,appId\nFacebook,fb\n");
			Assert.True(am.loadFromCache());
			var fb = AdPlatform.Platforms[kAdPlatform.Facebook];
			foreach (var type in new[] { kAdType.Banner, kAdType.Interstitial, kAdType.Video })
			{
				Assert.True(fb.loadAd("k" + type, type));
				// Removing the load's object leaves the request unanswered. After 31 s the same
				// key can be loaded again and becomes ready.
				UnityEngine.Object.Destroy(GameObject.Find("AdsManager/k" + type));   // the SDK never answers
				Run(31);
				Assert.True(fb.loadAd("k" + type, type));
				Run(0.2f);
				Assert.True(fb.isAdReady("k" + type, type));
			}
		}

		// The Player's scene up to Home.
		static GUIMain HomeUp()
		{
			// A 60-minute-old cache with no platform or key file, so the start-up goes through the
			// loading page.
			Cached(60, null);
			Screen.SetResolution(1136, 640, true);
			new GameObject("AppDelegate").AddComponent<AppDelegate>();
			Run(5);
			return AppDelegate.appDelegate.gui;
		}

		[Fact]
		public void HomeWidgetsLoadingPageAndRateAlertRules()
		{
			var home = HomeUp().Home;
			for (int i = 0; i < 2; i++)
			{
				home.toggleMusic.isOn = !home.toggleMusic.isOn;
				// On means volume 1 for the GUI audios and effects, and 0.3 for the background
				// music.
				float on = Setting.IsSoundOn ? 1 : 0;
				Assert.Equal(!home.toggleMusic.isOn, Setting.IsSoundOn);
				Assert.All(AppDelegate.appDelegate.gui.Audios, a => Assert.Equal(on, a.volume));
				Assert.Equal(on, SimpleAudioEngine.sharedEngine.effectsVolume);
				Assert.Equal(on * 0.3f, SimpleAudioEngine.sharedEngine.backgroundMusicVolume);
			}
			// If debug mode is already on, one click turns it off, so the counting below starts
			// from off.
			if (Setting.IsAdsDebugMode)
				home.btnDebug.onClick.Invoke();
			// The third click turns debug mode on (alpha 1) and the fourth turns it off.
			Assert.Equal(new[] { 0f, 0f, 1f, 0f }, Enumerable.Range(0, 4).Select(i => { home.btnDebug.onClick.Invoke(); return home.btnDebugCanvasGroup.alpha; }));

			var gui = AppDelegate.appDelegate.gui;
			// The ads are already loaded here, so constructing the page asks for nothing; the test
			// calls its private load callbacks through reflection.
			var page = new LoadingPage();   // the ads are loaded: nothing is asked again
			Action<string, object> call = (m, arg) => typeof(LoadingPage).GetMethod(m, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new[] { arg });
			call("onLoadPercent", 50);
			call("onLoadPercent", 75);
			Run(0.6f);
			// After 75 percent and 0.6 s the bar stands at 0.5.
			Assert.Equal(0.5f, gui.LoadingPage.loadingBar.value);
			Setting.IsAdsDebugMode = false;
			call("onLoadError", "lost");
			Assert.True(string.IsNullOrEmpty(gui.LoadingPage.errorTxt.text));   // ads debug mode only
			call("onLoadPercent", 100);
			// At 100 percent the bar is full but the page stays up for a moment, then hides and
			// leaves Home running.
			Run(0.6f);
			Assert.Equal(1f, gui.LoadingPage.loadingBar.value);
			Assert.True(gui.LoadingPage.gameObject.activeSelf);
			Run(0.3f);
			Assert.False(gui.LoadingPage.gameObject.activeSelf);
			Assert.IsType<Home>(CCDirector.sharedDirector.runningScene.children[0]);

			Setting.AlreadyOpenAlert = false;
			var alert = gui.Alert.gameObject;
			// The alert opens only once more than 300 s have passed since the last one (290 does
			// not, 301 does), and opening it stamps the time anew.
			foreach (var (seconds, opens) in new[] { (290, false), (301, true) })
			{
				Setting.LastOpenAlertTime = DateTime.UtcNow.AddSeconds(-seconds);
				AppDelegate.appDelegate.openRateAlert();
				Assert.Equal(opens, alert.activeSelf);
			}
			Assert.True(DateTime.UtcNow - Setting.LastOpenAlertTime < TimeSpan.FromSeconds(5));
			gui.Alert.close();
			// Once accepted, the alert never opens again, even an hour later.
			Setting.AlreadyOpenAlert = true;
			Setting.LastOpenAlertTime = DateTime.UtcNow.AddHours(-1);
			AppDelegate.appDelegate.openRateAlert();
			Assert.False(alert.activeSelf);
		}
	}
}
