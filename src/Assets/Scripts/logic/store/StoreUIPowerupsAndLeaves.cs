/*
 * Drives the store dialog, which has a leaves tab for in-app purchases and a powerups tab paid
 * with leaves. Both start methods set up the store, fill both panes and the bottom bar, and hook
 * up the tab and close listeners. They then play the opening animation and pick a tab. onBtnClose
 * removes those listeners again, so the start and close calls are meant to come in pairs. The
 * leaves pane needs Store to be initialized. Until it is, the pane shows a processing view and a
 * coroutine polls Store. A powerup purchase changes the counts in Save.Instance, writes the save,
 * posts the change events and redraws the panes.
 */
using System.Collections;
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.gui.store;
using valvidor.piggy.carrot.logic.data;
using BBGamelib;
using UnityEngine;
using TMPro;

namespace valvidor.piggy.carrot.logic.store
{
	public class StoreUIPowerupsAndLeaves
	{
		/// <summary>
		/// Read while the object is being built, so the app's GUI must already exist when this
		/// class is constructed.
		/// </summary>
		private GUIStore _gui = AppDelegate.appDelegate.gui.Store;
		private GUIStorePowerupsAndLeaves _content = AppDelegate.appDelegate.gui.Store.PowerupsAndLeavesDialog;

		public StoreUIPowerupsAndLeaves()
		{

		}

		/// <summary>
		/// Does nothing when HasIap is false, and the same holds for startWithPowerups.
		/// </summary>
		public void startWithLeaves()
		{
			if (GameConst.HasIap)
			{
				startInit();

				_gui.gameObject.SetActive(true);

				_gui.Animator.Play("StoreOpening");

				_content.TabShop.toggle.isOn = true;
				_content.TabPowerups.toggle.isOn = false;

				openLeavesPane();
			}
		}

		public void startWithPowerups()
		{
			if (GameConst.HasIap)
			{
				startInit();

				_gui.gameObject.SetActive(true);

				_gui.Animator.Play("StoreOpening");

				_content.TabShop.toggle.isOn = false;
				_content.TabPowerups.toggle.isOn = true;

				openPowerupsPane();
			}
		}

		void startInit()
		{
			// Store.Initialize runs before updateLeaves, which leaves the leaf prices blank while
			// the store is not yet initialized.
			Store.Initialize();
			updateLeaves();
			updatePowerups();
			updateItembars();

			_content.TabShop.toggle.onValueChanged.AddListener(onTabShop);
			_content.TabPowerups.toggle.onValueChanged.AddListener(onTabPowerups);
			_content.BtnClose.onClick.AddListener(onBtnClose);
		}

		public void onBtnClose()
		{
			_gui.Animator.Play("StoreClose");

			// Clears every animator trigger, so a pending one such as GoLeafOpening cannot play
			// after the store has closed.
			for (int i = 0; i < _gui.Animator.parameters.Length; i++)
			{
				_gui.Animator.ResetTrigger(_gui.Animator.parameters[i].name);
			}

			// The listeners are removed before the toggles are switched off, so the switch-off
			// does not call onTabShop or onTabPowerups.
			_content.BtnClose.onClick.RemoveListener(onBtnClose);
			_content.TabShop.toggle.onValueChanged.RemoveListener(onTabShop);
			_content.TabPowerups.toggle.onValueChanged.RemoveListener(onTabPowerups);

			_content.TabShop.toggle.isOn = false;
			_content.TabPowerups.toggle.isOn = false;

			NSNotificationCenter.defaultCenter.postNotification("StoreUI.OnClose", this);
		}

		/// <summary>
		/// Only acts when the tab is switched on. The other tab switching off passes false and is
		/// ignored.
		/// </summary>
		void onTabShop(bool val)
		{
			if (val)
			{
				openLeavesPane();
			}
		}

		void onTabPowerups(bool val)
		{
			if (val)
			{
				openPowerupsPane();
			}
		}

		void openLeavesPane()
		{
			// Prices come from the store products, so this branch shows the spinner and waits
			// instead of filling the pane.
			if (!Store.IsInitialized())
			{
				_content.BuyLeafsProcessing.Processing.gameObject.SetActive(true);
				_content.BuyLeafsProcessing.Message.gameObject.SetActive(false);

				_gui.Animator.SetTrigger("GoProcessing");

				Store.Initialize();
				_gui.StartCoroutine(updateInitializeState());
			}
			else
			{
				updateLeaves();

				_gui.Animator.SetTrigger("GoLeafOpening");
			}
		}

		/// <summary>
		/// Checks once a second until Store is initialized or reports a failure. A failure message
		/// replaces the spinner.
		/// </summary>
		IEnumerator updateInitializeState()
		{
			while (!Store.IsInitialized() && Store.LastInitializationFailureString == null)
			{
				yield return new WaitForSeconds(1);
			}

			if (Store.LastInitializationFailureString != null)
			{
				_content.BuyLeafsProcessing.Message.text = Store.LastInitializationFailureString;

				_content.BuyLeafsProcessing.Processing.gameObject.SetActive(false);
				_content.BuyLeafsProcessing.Message.gameObject.SetActive(true);
			}
			else if (_gui.Animator.GetCurrentAnimatorStateInfo(0).IsName("StoreLeafProcessing") && _content.TabShop.toggle.isOn)
			{
				updateLeaves();

				_gui.Animator.SetTrigger("GoLeafOpening");
			}

			yield return null;
		}

		void openPowerupsPane()
		{
			_gui.Animator.SetTrigger("GoPowerupsOpening");
		}

		/// <summary>
		/// Rows 0 to 4 are matched to the five leaf packs in fixed order, so the leaf pane needs at
		/// least five items.
		/// </summary>
		void updateLeaves()
		{
			if (!Store.IsInitialized())
			{
				return;
			}

			_content.BuyLeafs.Items[0].Price.text = Store.GetProduct(Config.StoreLeaves10.id).metadata.localizedPriceString;
			_content.BuyLeafs.Items[1].Price.text = Store.GetProduct(Config.StoreLeaves50.id).metadata.localizedPriceString;
			_content.BuyLeafs.Items[2].Price.text = Store.GetProduct(Config.StoreLeaves100.id).metadata.localizedPriceString;
			_content.BuyLeafs.Items[3].Price.text = Store.GetProduct(Config.StoreLeaves200.id).metadata.localizedPriceString;
			_content.BuyLeafs.Items[4].Price.text = Store.GetProduct(Config.StoreLeaves250.id).metadata.localizedPriceString;

			_content.BuyLeafs.Items[0].Num.text = ("x" + Config.StoreLeaves10.num);
			_content.BuyLeafs.Items[1].Num.text = ("x" + Config.StoreLeaves50.num);
			_content.BuyLeafs.Items[2].Num.text = ("x" + Config.StoreLeaves100.num);
			_content.BuyLeafs.Items[3].Num.text = ("x" + Config.StoreLeaves200.num);
			_content.BuyLeafs.Items[4].Num.text = ("x" + Config.StoreLeaves250.num);

			// Both the buy button and the card carry the product id that onBuyLeaves reads back.
			_content.BuyLeafs.Items[0].BtnBuy.stringParameter = Config.StoreLeaves10.id;
			_content.BuyLeafs.Items[1].BtnBuy.stringParameter = Config.StoreLeaves50.id;
			_content.BuyLeafs.Items[2].BtnBuy.stringParameter = Config.StoreLeaves100.id;
			_content.BuyLeafs.Items[3].BtnBuy.stringParameter = Config.StoreLeaves200.id;
			_content.BuyLeafs.Items[4].BtnBuy.stringParameter = Config.StoreLeaves250.id;

			_content.BuyLeafs.Items[0].BtnCard.stringParameter = Config.StoreLeaves10.id;
			_content.BuyLeafs.Items[1].BtnCard.stringParameter = Config.StoreLeaves50.id;
			_content.BuyLeafs.Items[2].BtnCard.stringParameter = Config.StoreLeaves100.id;
			_content.BuyLeafs.Items[3].BtnCard.stringParameter = Config.StoreLeaves200.id;
			_content.BuyLeafs.Items[4].BtnCard.stringParameter = Config.StoreLeaves250.id;

			for (int i = 0; i < _content.BuyLeafs.Items.Length; i++)
			{
				GUIStoreItem item = _content.BuyLeafs.Items[i];

				item.BtnBuy.onClickCall = onBuyLeaves;
				item.BtnCard.onClickCall = onBuyLeaves;
			}
		}

		/// <summary>
		/// Prices here are in leaves, taken from Config, not from the store products. A row can be
		/// bought only when the saved leaf count covers its price. For example, with 30 leaves and
		/// a price of 40, the buy button and card are disabled and the group is drawn at half
		/// alpha.
		/// </summary>
		public void updatePowerups()
		{
			_content.BuyPowerups.Items[0].Price.text = Config.StoreItemFireball.price.ToString();
			_content.BuyPowerups.Items[1].Price.text = Config.StoreItemWood.price.ToString();
			_content.BuyPowerups.Items[2].Price.text = Config.StoreItemShield.price.ToString();
			_content.BuyPowerups.Items[3].Price.text = Config.StoreItemFrost.price.ToString();
			_content.BuyPowerups.Items[4].Price.text = Config.StoreItemAll.price.ToString();

			_content.BuyPowerups.Items[0].Num.text = ("x" + Config.StoreItemFireball.num);
			_content.BuyPowerups.Items[1].Num.text = ("x" + Config.StoreItemWood.num);
			_content.BuyPowerups.Items[2].Num.text = ("x" + Config.StoreItemShield.num);
			_content.BuyPowerups.Items[3].Num.text = ("x" + Config.StoreItemFrost.num);
			_content.BuyPowerups.Items[4].Num.text = ("x" + Config.StoreItemAll.num);

			_content.BuyPowerups.Items[0].BtnBuy.button.interactable = Save.Instance.leafNum >= Config.StoreItemFireball.price;
			_content.BuyPowerups.Items[1].BtnBuy.button.interactable = Save.Instance.leafNum >= Config.StoreItemWood.price;
			_content.BuyPowerups.Items[2].BtnBuy.button.interactable = Save.Instance.leafNum >= Config.StoreItemShield.price;
			_content.BuyPowerups.Items[3].BtnBuy.button.interactable = Save.Instance.leafNum >= Config.StoreItemFrost.price;
			_content.BuyPowerups.Items[4].BtnBuy.button.interactable = Save.Instance.leafNum >= Config.StoreItemAll.price;

			// The item type string is what onBuyPowerup uses to find the Config entry again.
			_content.BuyPowerups.Items[0].BtnBuy.stringParameter = Config.StoreItemFireball.type;
			_content.BuyPowerups.Items[1].BtnBuy.stringParameter = Config.StoreItemWood.type;
			_content.BuyPowerups.Items[2].BtnBuy.stringParameter = Config.StoreItemShield.type;
			_content.BuyPowerups.Items[3].BtnBuy.stringParameter = Config.StoreItemFrost.type;
			_content.BuyPowerups.Items[4].BtnBuy.stringParameter = Config.StoreItemAll.type;

			_content.BuyPowerups.Items[0].BtnCard.stringParameter = Config.StoreItemFireball.type;
			_content.BuyPowerups.Items[1].BtnCard.stringParameter = Config.StoreItemWood.type;
			_content.BuyPowerups.Items[2].BtnCard.stringParameter = Config.StoreItemShield.type;
			_content.BuyPowerups.Items[3].BtnCard.stringParameter = Config.StoreItemFrost.type;
			_content.BuyPowerups.Items[4].BtnCard.stringParameter = Config.StoreItemAll.type;

			for (int i = 0; i < _content.BuyPowerups.Items.Length; i++)
			{
				GUIStoreItem item = _content.BuyPowerups.Items[i];

				item.BuyButtonGroup.alpha = item.BtnBuy.button.interactable ? 1 : 0.5f;

				item.BtnBuy.onClickCall = onBuyPowerup;

				item.BtnCard.button.interactable = item.BtnBuy.button.interactable;
				item.BtnCard.onClickCall = onBuyPowerup;
			}
		}

		/// <summary>
		/// A powerup count is hidden when it is zero, while the leaf count is always shown.
		/// </summary>
		public void updateItembars()
		{
			_content.ShopBottomBar.FireballNum.text = Save.Instance.itemFireballNum.ToString();
			_content.ShopBottomBar.WoodNum.text = Save.Instance.itemWoodNum.ToString();
			_content.ShopBottomBar.ShieldNum.text = Save.Instance.itemShieldNum.ToString();
			_content.ShopBottomBar.FrostNum.text = Save.Instance.itemFrostNum.ToString();
			_content.ShopBottomBar.LeafNum.text = Save.Instance.leafNum.ToString();

			_content.ShopBottomBar.FireballNum.gameObject.SetActive(Save.Instance.itemFireballNum != 0);
			_content.ShopBottomBar.WoodNum.gameObject.SetActive(Save.Instance.itemWoodNum != 0);
			_content.ShopBottomBar.ShieldNum.gameObject.SetActive(Save.Instance.itemShieldNum != 0);
			_content.ShopBottomBar.FrostNum.gameObject.SetActive(Save.Instance.itemFrostNum != 0);
		}

		/// <summary>
		/// Turns the button's type string back into a Config item and returns if the type is
		/// unknown. The price is checked again here, not just through the button state. For
		/// example, with 100 leaves, a price of 40 and a num of 3, the leaves drop to 60 and that
		/// powerup count rises by 3.
		/// </summary>
		void onBuyPowerup(GUIButtonScript btn)
		{
			string itemType = btn.stringParameter;
			Config.kShopItem item = null;

			if (itemType == Config.StoreItemFireball.type)
			{
				item = Config.StoreItemFireball;
			}
			else if (itemType == Config.StoreItemWood.type)
			{
				item = Config.StoreItemWood;
			}
			else if (itemType == Config.StoreItemShield.type)
			{
				item = Config.StoreItemShield;
			}
			else if (itemType == Config.StoreItemFrost.type)
			{
				item = Config.StoreItemFrost;
			}
			else if (itemType == Config.StoreItemAll.type)
			{
				item = Config.StoreItemAll;
			}

			if (item == null)
			{
				return;
			}

			if (Save.Instance.leafNum >= item.price)
			{
				bool isOK = true;

				// Leaves are taken before items are added. The last branch puts them back and
				// clears isOK, so no analytics entry is logged.
				Save.Instance.leafNum -= item.price;

				if (itemType == Config.StoreItemFireball.type)
				{
					Save.Instance.itemFireballNum += item.num;
					GotItemsController.AddGotItem(GotItemsController.kPopItemType.fireball, item.num);
				}
				else if (itemType == Config.StoreItemWood.type)
				{
					Save.Instance.itemWoodNum += item.num;
					GotItemsController.AddGotItem(GotItemsController.kPopItemType.wood, item.num);
				}
				else if (itemType == Config.StoreItemShield.type)
				{
					Save.Instance.itemShieldNum += item.num;
					GotItemsController.AddGotItem(GotItemsController.kPopItemType.shield, item.num);
				}
				else if (itemType == Config.StoreItemFrost.type)
				{
					Save.Instance.itemFrostNum += item.num;
					GotItemsController.AddGotItem(GotItemsController.kPopItemType.frost, item.num);
				}
				else if (itemType == Config.StoreItemAll.type)
				{
					// The bundle adds num to each of the four powerup counts but shows a single
					// pop-up.
					Save.Instance.itemFireballNum += item.num;
					Save.Instance.itemWoodNum += item.num;
					Save.Instance.itemShieldNum += item.num;
					Save.Instance.itemFrostNum += item.num;

					GotItemsController.AddGotItem(GotItemsController.kPopItemType.powerups, item.num);
				}
				else
				{
					isOK = false;
					Save.Instance.leafNum += item.price;
				}

				// The save is written before the events are posted, so listeners see the new
				// counts. The panes are redrawn so buy buttons reflect the lower leaf total.
				Save.Instance.writeSave();
				NSNotificationCenter.defaultCenter.postNotification(GameEvents.LeavesChanged, this);
				NSNotificationCenter.defaultCenter.postNotification(GameEvents.PowerupChanged, this);

				updatePowerups();
				updateItembars();

				if (isOK)
				{
					Analytics.LogBuyItem(item.type, "Leaves", item.price);
				}
			}
		}

		/// <summary>
		/// Only passes the product id to Store. No leaf count is changed in this method.
		/// </summary>
		void onBuyLeaves(GUIButtonScript btn)
		{
			string productId = btn.stringParameter;

			Store.BuyProductID(productId);
		}
	}
}
