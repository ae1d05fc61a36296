using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BBGamelib;
using UnityEngine;
using valvidor.piggy.carrot.logic.data;
using valvidor.piggy.carrot.logic.playing;
using VALVIDOR.Ads2;
using Xunit;

namespace Tests
{
	// Tiles and power-ups in play: breaking, ice, pipes, bombs, guns, the item bar's power-ups.
	[Collection("InProcess")]
	public class TilesTests : IDisposable
	{
		/// <summary>
		/// Captured once so Dispose can put back the value that Level overwrites for each
		/// in-process run.
		/// </summary>
		static readonly string PlayerData = Environment.GetEnvironmentVariable("PLAYER_DATA");
		public void Dispose()
		{
			CCDirector.Reset();   // ends an in-process level while its objects still live
			PMain.Shared = null;
			Environment.SetEnvironmentVariable("PLAYER_DATA", PlayerData);
		}

		const string Bar = "AppDelegate/gui/Playing/itemBar/";

		/// <summary>
		/// The fragment starts with a comma because Play appends it after the scores object. Tests
		/// drop that comma with Substring(1) to search save.json, e.g. Items(0,0,0,0) gives
		/// ",\"itemFireballNum\":0,...".
		/// </summary>
		static string Items(int f, int w, int s, int r) { return $",\"itemFireballNum\":{f},\"itemWoodNum\":{w},\"itemShieldNum\":{s},\"itemFrostNum\":{r}"; }

		// Plays map n (1-based), the levels before it won; touches at the window positions show prints.
		static string Play(int n, string items, string script, out PlayerRun run)
		{
			run = new PlayerRun();
			// Keys are 0-based level indices, so n=3 gives "\"0\":15000,\"1\":15000". For n=1 the
			// scores object stays empty.
			var won = string.Join(",", Enumerable.Range(0, n - 1).Select(i => "\"" + i + "\":15000"));
			File.WriteAllText(Path.Combine(run.dataDir, "save.json"), "{\"energyNum\":5,\"unlockStages\":[0,1],\"scores\":{" + won + "}" + items + "}");
			// The stage slot is (n-1)/10 and the level slot is (n-1)%10. For example, n=16 clicks
			// stageSlots1 and then slots5.
			var o = run.Run("wait 5\ntouch 568 195\nwait 3\nclick AppDelegate/gui/Alert/btnClose\n" +
				"click AppDelegate/gui/ChooseLevel/stagesScroller/stageSlots" + (n - 1) / 10 + "/btnScript\nwait 1\n" +
				"click AppDelegate/gui/ChooseLevel/levelsDialog/slots" + (n - 1) % 10 + "/btnScript\nwait 4\n" +
				(n == 10 ? "click AppDelegate/gui/Playing/tip/btn\n" : "") + script);
			Assert.DoesNotContain("Exception", o);
			// The log counts levels from 0, so map n reports level=n-1.
			Assert.Contains("GamePlay level=" + (n - 1), o);
			return o;
		}

		/// <summary>
		/// LastIndexOf returns -1 when the marker is absent, and Substring(-1) then throws. The
		/// marker must be in the output.
		/// </summary>
		static string After(string o, string marker) { return o.Substring(o.LastIndexOf(marker)); }

		// What each show printed.
		static string[] Shows(string o)
		{
			// The text before the first show is skipped, so index i is the i-th show. Each piece
			// is cut at the next echoed "> " command.
			return o.Split("> show\n").Skip(1).Select(s => s.Contains("\n> ") ? s.Substring(0, s.IndexOf("\n> ")) : s).ToArray();
		}

		// ---- jobs through the Player ----

		[Fact]
		public void BombAndFireballBreakTilesIronOnlyByFireballIceFirst()
		{
			// L16: wall (7,2) frosted; the bomb pushed onto the iron floor breaks (7,1), (7,2) loses its ice, iron stays;
			// a fireball breaks the iron box (5,0).
			var o = Play(16, Items(1, 0, 0, 1), "click " + Bar + "btn\nwait 0.5\nclick " + Bar + "contentV/itemFrost\ntouch 568 297\nwait 0.5\n" +
				"touch 568 383\nwait 0.5\ntouch 481 383\nwait 3\nclick " + Bar + "contentV/itemFireball\ntouch 395 123\nwait 1.2\nshow\n", out var run);
			Assert.Contains("bomb-rect.png at (481,210)", o);
			Assert.Contains("wall.png at (568,297)", o);
			Assert.DoesNotContain("wall.png at (568,210)", o);
			Assert.DoesNotContain("ice.png", o);
			Assert.Contains("iron-box.png at (481,123)", o);
			Assert.DoesNotContain("iron-box.png at (395,123)", o);
			Assert.Contains("CCSprite stone_", o);
			Assert.Contains(Items(0, 0, 0, 0).Substring(1), run.ReadData("save.json"));

			// L6: the stone pushed onto the box in the pit cracks; L7: the hero falling on the glass breaks it.
			o = Play(6, "", "touch 568 297\nwait 0.5\ntouch 655 297\nwait 2\ntouch 481 297\nwait 0.5\ntouch 568 297\nwait 1\n" +
				"touch 568 297\nwait 0.5\ntouch 655 297\nwait 2\nshow\n", out run);
			Assert.Contains("tile-ice-b.png at (655,210)", o);
			Assert.DoesNotContain("tile-ice.png", o);
			o = Play(7, "", "touch 438 383\nwait 0.5\ntouch 611 383\nwait 3\ntouch 611 297\nwait 0.5\ntouch 698 297\nwait 0.8\nshow\n", out run);
			Assert.Contains("CCSprite ice_", o);
			Assert.DoesNotContain("tile-ice-b.png", o);

			// L1: the hero lands on the frozen carrot (6,1) and does not eat it.
			o = Play(1, Items(0, 0, 0, 1), string.Concat(Enumerable.Repeat("click AppDelegate/gui/Playing/tip/btn\n", 3)) + "click " + Bar +
				"btn\nwait 0.5\nclick " + Bar + "contentV/itemFrost\ntouch 655 210\nwait 1\ntouch 481 210\nwait 0.5\ntouch 655 297\nwait 6\nshow\n", out run);
			Assert.Contains("ice.png at (655,210)", o);
			Assert.DoesNotContain("GameWin", o);
		}

		[Fact]
		public void HeroThroughThePipesCarriesOnToTheCarrot()
		{
			// L9: the box under the hero pushed away: into the pipe (6,0), out under (9,4), onto the carrot.
			var o = Play(9, "", "touch 308 210\nwait 0.5\ntouch 481 297\nwait 3\ntouch 481 210\nwait 0.5\ntouch 395 210\nwait 3\nshow\nwait 8\n", out _);
			Assert.Contains("IdleView at (741,", After(o, "> show"));
			Assert.Contains("GameWin level=8", o);
			// L20: the bomb clears the way to the pipe (8,0) beside the gun; out under (10,5), onto the carrot.
			o = Play(20, "", "touch 382 191\nwait 0.5\ntouch 457 191\nwait 1\ntouch 531 340\nwait 0.5\ntouch 457 340\nwait 3\n" +
				"touch 308 191\nwait 0.5\ntouch 605 191\nwait 12\n", out _);
			Assert.Contains("GameWin level=19", o);
		}

		[Fact]
		public void BombsGoOffOnLandingAndHitTheirRange()
		{
			// L11: the 5x5 bomb falls and breaks the wall block; the way is open.
			var o = Play(11, "", "touch 568 297\nwait 0.5\ntouch 655 297\nwait 1.5\ntouch 655 297\nwait 0.5\ntouch 741 297\nwait 3\nshow\n" +
				"touch 308 123\nwait 0.5\ntouch 828 210\nwait 8\n", out _);
			Assert.Contains("BombHitBig", o);
			Assert.Contains("bomb-rect.png at (741,123)", o);
			Assert.DoesNotContain("wall.png", o);
			Assert.Contains("GameWin level=10", o);

			// L10: the bomb pushed next to the hero: bombed, game over; with a shield it lives on.
			const string push = "touch 481 297\nwait 0.5\ntouch 395 297\nwait 4\nshow\n";
			o = Play(10, "", push, out _);
			Assert.Contains("hero-swf/bombed", o);
			Assert.Contains("GameFailed level=9", o);
			o = Play(10, Items(0, 0, 1, 0), "click " + Bar + "btn\nwait 0.5\nclick " + Bar + "contentV/itemShield\n" + push, out _);
			Assert.Contains("bomb-rect.png at (395,123)", o);
			Assert.Contains("hero-swf/idle", o);
			Assert.DoesNotContain("GameFailed", o);
		}

		[Fact]
		public void GunsShootBombsButNotWhenFrozen()
		{
			// L13: the gun shoots the bomb under it: the walls go, the carrot drops to (9,1), the hero reaches it.
			var o = Play(13, "", "show\nwait 2\nshow\ntouch 308 191\nwait 0.5\ntouch 679 266\nwait 8\n", out _);
			Assert.Contains("prefabs/BulletHit", Shows(o)[0]);
			Assert.Contains("end_01.png at (679,191)", o);
			Assert.DoesNotContain("wall.png at (679,266)", Shows(o)[1]);
			Assert.Contains("GameWin level=12", o);

			// L19: the frozen gun fires no more.
			o = Play(19, Items(0, 0, 0, 1), "click " + Bar + "btn\nwait 0.5\nclick " + Bar + "contentV/itemFrost\ntouch 785 383\nwait 6\nshow\n", out _);
			Assert.Contains("ice.png at (785,383)", o);
			Assert.DoesNotContain("bullet.png", o);
		}

		[Fact]
		public void ItemBarPowerUpsTakeOneEachUse()
		{
			var script = "show\nclick " + Bar + "btn\nwait 0.5\nclick " + Bar + "contentV/itemWooed\n" +
				"touch 568 123\ntouch 50 300\ntouch 395 123\nwait 1\n" +      // taken, outside the window, free
				"click " + Bar + "contentV/itemFrost\ntouch 395 297\ntouch 308 123\n" +      // an empty cell, then the hero
				"click " + Bar + "contentV/itemShield\nclick " + Bar + "contentV/itemFireball\ntouch 568 210\nwait 1.5\nshow\n" +
				string.Concat(Enumerable.Repeat("wait 0.5\nshow\n", 14)) +
				"click " + Bar + "contentV/itemWooed\nshow\nclick AppDelegate/gui/Store/PowerupsAndLeavesDialog/BtnClose\nwait 1\n" +
				"click " + Bar + "btn\nwait 2\nshow\n";
			var o = Play(10, Items(1, 1, 1, 1), script, out var run);
			// Shows: [0] at start, [1] after the fireball, [2..15] the fourteen half-second shows,
			// [16] after a wood click with none left, and [17] after the bar closes.
			var shows = Shows(o);
			Assert.DoesNotContain(Bar + "contentV", shows[0]);
			Assert.Contains(Bar + "contentV/itemFrost", shows[1]);
			Assert.Contains("wall-wood.png at (395,123)", shows[1]);
			Assert.Contains("ice.png at (308,123)", shows[1]);
			// This label and the "2" checked below appear to be the frozen hero's countdown.
			Assert.Contains("TmpLabel at (308,93) \"8\"", shows[1]);
			Assert.DoesNotContain("wall.png at (568,210)", shows[1]);
			Assert.Contains("TmpLabel at (308,93) \"2\"", o);
			Assert.DoesNotContain("hero-swf/want", o);                 // frozen: no idle cycle
			Assert.DoesNotContain("hero-swf/boring", o);
			Assert.Contains("Store/PowerupsAndLeavesDialog/BuyPowerups", shows[16]);
			Assert.DoesNotContain(Bar + "contentV", shows[17]);
			Assert.DoesNotContain("TmpLabel", shows[17]);
			Assert.Contains(Items(0, 0, 0, 0).Substring(1), run.ReadData("save.json"));
		}

		[Fact]
		public void WoodBesideTheTilesLandsOnTheGround()
		{
			// L10: left of the hero, right of the carrot, then from above: it falls onto the ground.
			const string wood = "click " + Bar + "contentV/itemWooed\n";
			var o = Play(10, Items(0, 3, 0, 0), "click " + Bar + "btn\nwait 0.5\n" + wood + "touch 200 123\nwait 1\n" +
				wood + "touch 950 123\nwait 1\n" + wood + "touch 395 470\nwait 2\nshow\n", out var run);
			Assert.Contains("wall-wood.png at (221,123)", o);
			Assert.Contains("wall-wood.png at (915,123)", o);
			Assert.Contains("wall-wood.png at (395,123)", o);
			Assert.Contains(Items(0, 0, 0, 0).Substring(1), run.ReadData("save.json"));
		}

		// ---- rules, in-process: a shipped map played by frames ----

		static void Wait(float seconds)
		{
			// A fixed 60 frames per second with rounding: 0.8 s steps 48 frames and 1.5 s steps
			// 90.
			for (int i = (int)Math.Round(seconds * 60); i > 0; i--)
				Engine.Step(1f / 60);
		}

		// Starts map n (1-based) as the Player does, until the game has started (tips dismissed).
		static PMap Level(int n)
		{
			// Director, engine and PMain are cleared before the new AppDelegate is built, so
			// nothing of an earlier level is stepped.
			CCDirector.Reset();
			Engine.Reset();
			PMain.Shared = null;
			var dir = Directory.CreateTempSubdirectory("piggy-tiles-").FullName;
			Environment.SetEnvironmentVariable("PLAYER_DATA", dir);
			// Each run gets its own data directory, so saves from one test never reach another.
			File.WriteAllText(Path.Combine(dir, "save.json"), "{\"energyNum\":5}");
			Screen.SetResolution(1136, 640, true);
			new GameObject("AdsManager").AddComponent<AdsManager>();
			new GameObject("AppDelegate").AddComponent<AppDelegate>();
			Wait(5);
			// The second argument is the global level index, not the slot within the stage. Map 19
			// starts as (1, 18).
			PMain.Go((n - 1) / 10, n - 1);
			Wait(4);
			var tip = AppDelegate.appDelegate.gui.Playing.tip;
			// This spins until the tip hides. A tip that never closes would hang the test.
			while (tip.gameObject.activeSelf)
				tip.btn.onClick.Invoke();
			Assert.True(PMain.Shared.session.isGameStart);
			return PMain.Shared.map;
		}

		/// <summary>
		/// Grid takes (row, col), and this helper swaps the order so tests can write (col, row).
		/// </summary>
		static Grid G(int col, int row) { return new Grid(row, col); }
		/// <summary>
		/// Ground tiles share cells with others and are skipped. The result is null when the cell
		/// holds nothing else.
		/// </summary>
		static PTile At(PMap map, int col, int row) { return map.tileCols[col].Find(t => t.grid.row == row && !(t is PTGround)); }
		static T Add<T>(T tile) where T : PTile { PMain.Shared.map.addTile(tile); return tile; }

		[Fact]
		public void BombBreaksItsRangeButIronAndOnlyTheIceOfFrozenTiles()
		{
			var map = Level(10);
			PMain.Shared.session.isGameStart = false;   // the ticker stands: nothing falls
			var bomb = (PTBomb)At(map, 6, 2);
			var frozen = At(map, 7, 1);
			frozen.onFrozen();
			PTile[] broken = { At(map, 6, 1), Add(new PTBox(G(5, 2))), Add(new PTCage(G(7, 2))), Add(new PTWood(G(5, 3))), Add(new PTIce(G(6, 3), false)) };
			PTile[] kept = { At(map, 7, 0), Add(new PTIronBox(G(5, 1))), Add(new PTBox(G(8, 2))), At(map, 4, 0) };
			bomb.onFireball();
			// 0.8 s plus the 0.2 s below splits the blast so the state just before it can be
			// checked.
			Wait(0.8f);
			Assert.False(broken[0].isToRemove);           // its range shows first
			Assert.False(bomb.isMovable);
			Wait(0.2f);
			Assert.True(bomb.isToRemove);
			Assert.All(broken, t => Assert.True(t.isToRemove));
			Assert.All(kept, t => Assert.False(t.isToRemove));
			Assert.False(frozen.isToRemove || frozen.isFrozen);
			Assert.False(PMain.Shared.session.isGameFinished);

			// 5x5: two cells away in both directions, not three.
			map = Level(11);
			PMain.Shared.session.isGameStart = false;
			var corner = Add(new PTBox(G(9, 4)));
			var outside = Add(new PTBox(G(10, 2)));
			At(map, 7, 2).onFireball();
			Wait(1);
			Assert.True(corner.isToRemove && At(map, 8, 0).isToRemove);
			Assert.False(outside.isToRemove);
		}

		[Fact]
		public void BombAndBulletHitTheHeroUnlessShielded()
		{
			var map = Level(10);
			PMain.Shared.session.isGameStart = false;
			var hero = (PTHero)At(map, 4, 0);
			hero.addShield();
			Add(new PTBomb(G(5, 0), 1)).onFireball();
			var bullet = new PBullet(Vector2.right, 300);
			bullet.view.position = hero.view.position + new Vector2(-300, 60);
			map.bulletLayer.addChild(bullet.view);
			var away = new PBullet(Vector2.up, 300);         // nothing above: it goes once out of the window
			away.view.position = map.bulletLayer.convertToNodeSpace(new Vector2(100, 560));
			map.bulletLayer.addChild(away.view);
			Wait(1.5f);
			Assert.Null(away.view.parent);
			Assert.Null(bullet.view.parent);               // it hit the hero ...
			Assert.False(hero.isBombed);                   // ... who lives on
			Assert.False(PMain.Shared.session.isGameFinished);
			// The shield runs out after Config.ItemShieldPower seconds of steps. Only after that
			// does the second bomb kill.
			Wait(Config.ItemShieldPower);
			Assert.False(hero.hasShield);
			Add(new PTBomb(G(5, 1), 1)).onFireball();
			Wait(1);
			Assert.True(hero.isBombed);
			Assert.True(PMain.Shared.session.isGameFinished);
		}

		[Fact]
		public void StoneCracksThenBreaksGlassBreaksFrozenLosesItsIceFirst()
		{
			var map = Level(12);
			PMain.Shared.session.isGameStart = false;
			var stone = Add(new PTIce(G(5, 3), false));
			var box = At(map, 6, 1);
			stone.onTileCollided(box);
			Assert.Equal("tile-ice-b.png", ((CCSprite)stone.view.children[0]).imageName);
			Assert.False(stone.isToRemove);
			stone.onTileCollided(box);
			Assert.True(stone.isToRemove);
			var glass = Add(new PTIce(G(5, 3), true));
			var frozen = Add(new PTIce(G(6, 3), true));
			frozen.onFrozen();
			glass.onTileCollided(box);
			frozen.onTileCollided(box);
			Assert.True(glass.isToRemove);
			Assert.False(frozen.isToRemove || frozen.isFrozen);
		}

		[Fact]
		public void GunFiresEveryNSecondsAtSpeedMOnlyWhilePlaying()
		{
			var map = Level(19);                           // zzD at (9,3): n=3, m=200
			var gun = At(map, 9, 3);
			// Bullets already on the layer are marked seen, so only shots fired from now on are
			// counted.
			var seen = new List<CCNode>(map.bulletLayer.children);
			var shots = new List<int>();
			Func<int, int> fire = frames =>
			{
				int before = shots.Count;
				for (int f = frames; f > 0; f--)
				{
					Engine.Step(1f / 60);
					foreach (var b in map.bulletLayer.children.Where(b => !seen.Contains(b)).ToArray())
					{
						seen.Add(b);
						// The frame number of each new bullet. Shots 3 s apart at 60 fps are 180
						// frames apart, and the range allows up to 3 frames of slack.
						shots.Add(Time.frameCount);
					}
				}
				return shots.Count - before;
			};
			// Seven seconds at a 3 s interval gives at least two shots.
			fire(7 * 60);
			Assert.InRange(shots[1] - shots[0], 180, 183);
			// Stepping frame by frame until a shot appears starts the speed check on a fresh
			// bullet.
			while (fire(1) == 0) { }
			var last = seen.Last();
			float y = last.positionY;
			Wait(1);
			// Positions fall as the bullet travels, and one second at 200 px/s is about 200. The
			// range allows frame slack.
			Assert.InRange(y - last.positionY, 195f, 201f);    // m=200 px/s

			gun.onFrozen();
			// 240 frames is 4 s, longer than the 3 s interval, so a working gun would have fired
			// at least once.
			Assert.Equal(0, fire(240));
			gun.onFireball();                              // the ice breaks, the gun stays
			Assert.False(gun.isToRemove);
			Assert.NotEqual(0, fire(240));
			PMain.Shared.session.isGameFinished = true;
			// The gun holds fire once the game has finished.
			Assert.Equal(0, fire(240));
			PMain.Shared.session.isGameFinished = false;
			PMain.Shared.session.isGameStart = false;
			// The gun also holds fire until the game has started.
			Assert.Equal(0, fire(240));

			// a bullet hits a bomb under the gun: it goes off and breaks the gun.
			PMain.Shared.session.isGameStart = true;
			// Row 2 is directly under the gun at (9,3), so its bullet hits this bomb.
			var bomb = Add(new PTBomb(G(9, 2), 1));
			Wait(4);
			Assert.True(bomb.isToRemove && gun.isToRemove);
		}
	}
}
