/*
 * Tests the store two ways. Player runs start every script with Enter and are split at each ">
 * show", so s[1] holds the first show. In-process tests use Setup, which builds an AppDelegate
 * with launching turned off and clears the store's static fields by reflection; they then call
 * Store.Initialize and step the engine. Purchase outcomes come from the UnityPurchasing test
 * hooks, which approve a product or make initialization fail.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.gui.store;
using valvidor.piggy.carrot.logic;
using valvidor.piggy.carrot.logic.data;
using valvidor.piggy.carrot.logic.store;
using VALVIDOR.Ads2;
using Xunit;

namespace Tests
{
	// The store: energy dialog, power-ups and leaves, purchases, the got-items popup.
	[Collection("InProcess")]
	public class StoreTests : IDisposable
	{
		/// <summary>
		/// Captured when the class loads, before any Setup overwrites it, so Dispose can restore it
		/// after each test.
		/// </summary>
		static readonly string PlayerData = Environment.GetEnvironmentVariable("PLAYER_DATA");
		public void Dispose() { Environment.SetEnvironmentVariable("PLAYER_DATA", PlayerData); }

		/// <summary>
		/// Waits, touches (568,195), closes the alert and waits again; the scripts go on from there
		/// with clicks on ChooseLevel paths.
		/// </summary>
		const string Enter = "wait 5\ntouch 568 195\nwait 3\nclick AppDelegate/gui/Alert/btnClose\nwait 1\n";
		const string CL = "AppDelegate/gui/ChooseLevel/";
		const string ED = "AppDelegate/gui/Store/EnergyDialog/";
		const string PL = "AppDelegate/gui/Store/PowerupsAndLeavesDialog/";
		/// <summary>
		/// Dismisses the got-items popup, which shows one grant at a time.
		/// </summary>
		const string Done = "click AppDelegate/gui/GotItems/BtnDone\n";

		/// <summary>
		/// Unlike the other suites, this writes no settings file. The text before the first show
		/// ends up in shows[0].
		/// </summary>
		static PlayerRun Play(string save, string script, out string[] shows)
		{
			var run = new PlayerRun();
			File.WriteAllText(Path.Combine(run.dataDir, "save.json"), save);
			var output = run.Run(Enter + script);
			Assert.DoesNotContain("Exception", output);
			shows = output.Split("> show");
			return run;
		}

		// ---- jobs through the Player ----

		[Fact]
		public void EnergyDialogSellsEnergyForVideoAndLeaves()
		{
			// The run starts with 25 leaves and 2 energy. The free video gives 1 energy, the
			// bundle is declined, and the paid item gives 5 energy for 20 leaves, ending at 8
			// energy and 5 leaves. A second paid attempt with 5 leaves is short of 20, so the
			// leaves store opens.
			var run = Play("{\"leafNum\":25,\"energyNum\":2}",
				"click " + CL + "infoBar/barEnergyButton\nshow\nclick " + ED + "BuyEnergy/ItemFree/BtnBuy\nwait 2\n" +
				"click " + ED + "BuyEnergy/SpbButton\nwait 1\nshow\nclick " + ED + "BuyEnergy/ItemPaid/BtnBuy\nwait 1\nshow\n" + Done +
				"click " + CL + "infoBar/barEnergyButton\nclick " + ED + "BuyEnergy/ItemPaid/BtnBuy\nshow\n" +
				"click " + PL + "BtnClose\nwait 1\nshow\n", out var s);
			Assert.Contains(ED + "BuyEnergy/SpbPrice \"N/A\"", s[1]);
			Assert.Contains(ED + "BuyEnergy/ItemPaid/Price \"20\"", s[1]);
			Assert.Contains(ED + "BuyEnergy/ItemPaid/Num \"5\"", s[1]);
			Assert.Contains(ED + "BuyEnergy/ItemFree/Num \"1\"", s[1]);
			Assert.DoesNotContain(CL + "infoBar", s[1]);
			// the bundle is declined: nothing granted, the processing overlay is gone.
			Assert.Contains("OnPurchaseFailed: FAIL. Product: 'piggy.superiorbundle'", s[1]);
			Assert.DoesNotContain("gui AppDelegate/gui/Processing", s[2]);
			Assert.Contains(ED + "BuyEnergy/SpbPrice \"N/A\"", s[2]);
			// paid: got-items, the dialog closes.
			Assert.Contains("GotItems/ItemEnergy/TextEnergy \"x5\"", s[3]);
			Assert.Contains(CL + "infoBar/barEnergyText \"8\"", s[3]);
			Assert.DoesNotContain("gui AppDelegate/gui/Store\n", s[3]);
			// too few leaves now: the leaves store opens; closing it shows the screen again.
			Assert.Contains(PL + "BuyLeafs/Items0/Num \"x10\"", s[4]);
			Assert.DoesNotContain("gui AppDelegate/gui/Store\n", s[5]);
			Assert.Contains(CL + "infoBar/barLeafText \"5\"", s[5]);
			var save = run.ReadData("save.json");
			Assert.Contains("\"energyNum\":8", save);
			Assert.Contains("\"leafNum\":5", save);
			Assert.Contains("\"isSuperiorBundleSold\":false", save);
			// "0001" is the year of DateTime.MinValue; a saved value that does not start with it
			// shows that the video time was written.
			Assert.DoesNotContain("\"lastEnergyAdTime\":\"0001", save);
		}

		[Fact]
		public void PowerupsAndLeavesStoreSpendsLeavesAndDeclinesPacks()
		{
			// With 25 leaves, Items4 at 30 cannot be bought, while the fireball at 10 leaves 15.
			// The declined pack of 50 changes nothing, and hasPaidAction stays false.
			var run = Play("{\"leafNum\":25}",
				"click " + CL + "itemBar/bar\nshow\nclick " + PL + "BuyPowerups/Items4/BtnBuy\nclick " + PL + "BuyPowerups/Items0/BtnBuy\nshow\n" + Done +
				"click " + PL + "TabShop/toggle\nshow\nclick " + PL + "BuyLeafs/Items1/BtnBuy\nwait 1\nclick " + PL + "TabPowerups/toggle\nshow\n" +
				"click " + PL + "BtnClose\nwait 1\nshow\nclick " + CL + "infoBar/barLeafButton\nshow\n", out var s);
			Assert.Contains(PL + "BuyPowerups/Items4/Price \"30\"", s[1]);
			Assert.Contains(PL + "ShopBottomBar/LeafNum \"25\"", s[1]);
			Assert.DoesNotContain("gui " + PL + "BuyLeafs", s[1]);
			Assert.Contains("Items4/BtnBuy is not interactable", s[1]);
			Assert.Contains("Analytics: spend_virtual_currency item_id=Fireball virtual_currency_name=Leaves value=10", s[1]);
			Assert.Contains("GotItems/ItemFireball/TextFireball \"x1\"", s[2]);
			Assert.Contains(PL + "ShopBottomBar/FireballNum \"1\"", s[2]);
			Assert.Contains(PL + "ShopBottomBar/LeafNum \"15\"", s[2]);
			Assert.Contains(PL + "BuyLeafs/Items1/Num \"x50\"", s[3]);
			Assert.DoesNotContain("gui " + PL + "BuyPowerups", s[3]);
			Assert.Contains("OnPurchaseFailed: FAIL. Product: 'piggy.carrots50'", s[3]);
			Assert.Contains(PL + "BuyPowerups/Items0", s[4]);
			Assert.Contains(CL + "itemBar/itemFireballText \"1\"", s[5]);
			Assert.Contains(PL + "BuyLeafs/Items0", s[6]);
			var save = run.ReadData("save.json");
			Assert.Contains("\"leafNum\":15", save);
			Assert.Contains("\"itemFireballNum\":1", save);
			Assert.Contains("\"hasPaidAction\":false", save);
		}

		[Fact]
		public void GotItemsWaitWhileThePopupIsOpen()
		{
			// Two grants are queued while the popup is open, and each Done shows the next one.
			// After both are closed, a third grant opens the popup at once.
			Play("{\"leafNum\":30}", "click " + CL + "itemBar/bar\nclick " + PL + "BuyPowerups/Items0/BtnBuy\nclick " + PL + "BuyPowerups/Items1/BtnBuy\nshow\n" +
				Done + "show\n" + Done + "show\nclick " + PL + "BuyPowerups/Items2/BtnBuy\nshow\n", out var s);
			Assert.Contains("GotItems/ItemFireball/TextFireball \"x1\"", s[1]);
			Assert.DoesNotContain("GotItems/ItemWoood", s[1]);
			Assert.Contains("GotItems/ItemWoood/TextWood \"x1\"", s[2]);
			Assert.DoesNotContain("GotItems/ItemFireball", s[2]);
			Assert.DoesNotContain("gui AppDelegate/gui/GotItems", s[3]);
			Assert.Contains("GotItems/ItemShield/TextShield \"x1\"", s[4]);   // closed: the next grant opens it at once
		}

		// ---- rules, in-process ----

		static GUIMain Setup(string save)
		{
			Engine.Reset();
			var dir = Directory.CreateTempSubdirectory("piggy-store-").FullName;
			Environment.SetEnvironmentVariable("PLAYER_DATA", dir);
			File.WriteAllText(Path.Combine(dir, "save.json"), save);
			// Config is loaded before the store or the test reads prices and product ids from it.
			Config.LoadConfig();
			new GameObject("AdsManager").AddComponent<AdsManager>();
			new GameObject("AppDelegate").AddComponent<AppDelegate>();
			AppDelegate.appDelegate.enabled = false; // no launch (its Home would initialize the store): the gui alone
			// The save is loaded by hand because the disabled AppDelegate does not launch.
			Save.Instance.loadSave();
			// the store and the popup queue keep statics across games: start them anew.
			const BindingFlags S = BindingFlags.NonPublic | BindingFlags.Static;
			typeof(Store).GetField("_ui", S).SetValue(null, null);
			typeof(Store).GetField("_session", S).SetValue(null, null);
			typeof(StoreSession).GetField("_StoreController", S).SetValue(null, null);
			typeof(StoreSession).GetField("_StoreExtensionProvider", S).SetValue(null, null);
			// The queue is replaced with a new instance of its own field type, so grants from an
			// earlier test cannot reach this one.
			var queue = typeof(GotItemsController).GetField("_GotItems", S);
			queue.SetValue(null, Activator.CreateInstance(queue.FieldType));
			return AppDelegate.appDelegate.gui;
		}

		static void Wait(float seconds)
		{
			// Steps the engine in 0.1 s frames; 1.2 s gives about 12 steps.
			for (float t = 0; t < seconds; t += 0.1f)
				Engine.Step(0.1f);
		}

		static bool InState(string state)
		{
			// Checks the current state on layer 0 of the Store animator.
			return AppDelegate.appDelegate.gui.Store.Animator.GetCurrentAnimatorStateInfo(0).IsName(state);
		}

		[Fact]
		public void EnergyDialogShowsLoadingUntilTheStoreAnswers()
		{
			var gui = Setup("{}");
			Store.Initialize();
			Store.ui.storeUIEnergys.start();
			Engine.Step(0.1f);
			// While the store has not answered yet, the spinner is shown and the message is
			// hidden.
			Assert.True(InState("GoEnergyLoading"));
			Assert.True(gui.Store.EnergyDialog.Processing.Processing.gameObject.activeSelf);
			Assert.False(gui.Store.EnergyDialog.Processing.Message.gameObject.activeSelf);
			Wait(1.2f);
			Assert.True(InState("StoreEnergyDialog"));
			Assert.Equal("N/A", gui.Store.EnergyDialog.BuyEnergy.SpbPrice.text);
			// no video is ready yet: the free option is off.
			Assert.True(gui.Store.EnergyDialog.BuyEnergy.ItemFree.toggleAd.isOn);
			Assert.Null(gui.Store.EnergyDialog.BuyEnergy.ItemFree.BtnBuy.onClickCall);

			// the store fails to initialize: its message replaces the spinner, on both dialogs.
			gui = Setup("{}");
			// Must be set before Initialize so that this attempt fails with the given reason.
			UnityPurchasing.FailInitializationForTest(InitializationFailureReason.PurchasingUnavailable);
			Store.Initialize();
			Store.ui.storeUIEnergys.start();
			Wait(1.2f);
			Assert.False(Store.IsInitialized());
			// The failure reason's enum name becomes the message text.
			Assert.Equal("PurchasingUnavailable", gui.Store.EnergyDialog.Processing.Message.text);
			Assert.True(gui.Store.EnergyDialog.Processing.Message.gameObject.activeSelf);
			Assert.False(gui.Store.EnergyDialog.Processing.Processing.gameObject.activeSelf);
			Store.ui.storeUIEnergys.onBtnClose();
			// A different reason is set before the leaves dialog opens, so its message can be told
			// apart from the energy dialog's.
			UnityPurchasing.FailInitializationForTest(InitializationFailureReason.NoProductsAvailable);
			Store.ui.storeUIPowerupsAndLeaves.startWithLeaves();
			Wait(1.2f);
			Assert.True(InState("StoreLeafProcessing"));
			Assert.Equal("NoProductsAvailable", gui.Store.PowerupsAndLeavesDialog.BuyLeafsProcessing.Message.text);
		}

		[Theory]
		[InlineData(0)]
		[InlineData(1)]
		[InlineData(2)]
		[InlineData(3)]
		[InlineData(4)]
		public void ApprovedLeavesPackGrantsItsLeaves(int pack)
		{
			// The theory runs once for each of the five packs; each pack adds its num to the 3
			// leaves already held.
			var gui = Setup("{\"leafNum\":3}");
			Store.Initialize();
			Engine.Step(0.1f);
			var packs = new[] { Config.StoreLeaves10, Config.StoreLeaves50, Config.StoreLeaves100, Config.StoreLeaves200, Config.StoreLeaves250 };
			Store.BuyProductID(packs[pack].id);
			// The hook returns true only when it approves the pending purchase, and the grant has
			// happened by the time it returns.
			Assert.True(UnityPurchasing.ApprovePurchaseForTest(packs[pack].id));
			Assert.Equal(3 + packs[pack].num, Save.Instance.leafNum);
			Assert.Equal("x" + packs[pack].num, gui.GotItems.TextLeaves.text);
			Assert.Equal((3 + packs[pack].num).ToString(), gui.Store.PowerupsAndLeavesDialog.ShopBottomBar.LeafNum.text);
			var save = File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json"));
			Assert.Contains("\"leafNum\":" + (3 + packs[pack].num), save);
			// An approved real-money purchase marks hasPaidAction.
			Assert.Contains("\"hasPaidAction\":true", save);
		}

		[Fact]
		public void ApprovedBundleGivesUnlimitedEnergyAndPowerupsAndSellsOut()
		{
			var gui = Setup("{\"itemWoodNum\":2}");
			Store.Initialize();
			Store.ui.storeUIEnergys.start();
			Wait(1.2f);
			Store.BuyProductID(Config.StoreEnergysSpbId);
			// The leaves purchase is made while the bundle is still pending; it must change
			// nothing, and the leaves count of 0 below confirms this.
			Store.BuyProductID(Config.StoreLeaves10.id); // one purchase at a time: ignored
			// The processing overlay stays until the pending purchase is answered.
			Assert.True(gui.Processing.activeSelf);
			Assert.True(UnityPurchasing.ApprovePurchaseForTest(Config.StoreEnergysSpbId));
			Assert.False(gui.Processing.activeSelf);
			Engine.Step(0.1f);
			Assert.Equal(0, Save.Instance.leafNum);
			Assert.True(Save.Instance.isUnlimitedEnergy);
			// The bundle adds StoreEnergysSpbNum of each power-up on top of the 2 wood already
			// held.
			Assert.Equal(2 + Config.StoreEnergysSpbNum, Save.Instance.itemWoodNum);
			Assert.Equal(Config.StoreEnergysSpbNum, Save.Instance.itemFrostNum);
			Assert.Equal("x" + Config.StoreEnergysSpbNum, gui.GotItems.TextPowerups.text);
			var buy = gui.Store.EnergyDialog.BuyEnergy;
			Assert.Equal("Sold out", buy.SpbPrice.text);
			// A sold-out bundle turns off all three energy buttons, including the paid and free
			// items.
			Assert.False(buy.SpbButton.button.interactable || buy.ItemPaid.BtnBuy.button.interactable || buy.ItemFree.BtnBuy.button.interactable);
			var save = File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json"));
			Assert.Contains("\"isSuperiorBundleSold\":true", save);
			Assert.Contains("\"isUnlimitedEnergy\":true", save);
			Assert.Contains("\"itemShieldNum\":" + Config.StoreEnergysSpbNum, save);
		}

		[Theory]
		[InlineData(8)]
		[InlineData(30)]
		public void PowerupBuyButtonsNeedTheirPriceInLeaves(int leaves)
		{
			var gui = Setup("{\"leafNum\":" + leaves + "}");
			Store.Initialize();
			// updatePowerups is called directly, so the buttons reflect leafNum without opening
			// the dialog.
			Store.ui.storeUIPowerupsAndLeaves.updatePowerups();
			var prices = new[] { Config.StoreItemFireball, Config.StoreItemWood, Config.StoreItemShield, Config.StoreItemFrost, Config.StoreItemAll };
			for (int i = 0; i < prices.Length; i++)
			{
				var item = gui.Store.PowerupsAndLeavesDialog.BuyPowerups.Items[i];
				// A button is enabled only when the leaves are at least the price. With 8 leaves,
				// an item priced at 10 is off and its button group is dimmed to an alpha of 0.5.
				bool on = leaves >= prices[i].price;
				Assert.Equal(on, item.BtnBuy.button.interactable);
				Assert.Equal(on, item.BtnCard.button.interactable);
				Assert.Equal(on ? 1f : 0.5f, item.BuyButtonGroup.alpha);
			}
		}

		[Fact]
		public void BuyingAllAddsEachKind()
		{
			// Starts with 35 leaves and 1 fireball; clicking Items4 buys the All pack.
			var gui = Setup("{\"leafNum\":35,\"itemFireballNum\":1}");
			Store.Initialize();
			Store.ui.storeUIPowerupsAndLeaves.updatePowerups();
			gui.Store.PowerupsAndLeavesDialog.BuyPowerups.Items[4].BtnBuy.click();
			int n = Config.StoreItemAll.num;
			Assert.Equal(35 - Config.StoreItemAll.price, Save.Instance.leafNum);
			// Each of the four kinds gains n, so the fireball count ends at 1 + n.
			Assert.Equal(new[] { 1 + n, n, n, n }, new[] { Save.Instance.itemFireballNum, Save.Instance.itemWoodNum, Save.Instance.itemShieldNum, Save.Instance.itemFrostNum });
			Assert.Equal("x" + n, gui.GotItems.TextPowerups.text);
			Assert.Contains("\"itemFrostNum\":" + n, File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")));
		}
	}
}
