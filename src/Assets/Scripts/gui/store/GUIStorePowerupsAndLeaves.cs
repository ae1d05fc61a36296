using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.store
{
	public class GUIStorePowerupsAndLeaves : MonoBehaviour
	{
		public GUIStoreTab TabShop;
		public GUIStoreTab TabPowerups;
		public Button BtnClose;
		public GUIStoreProcessing BuyLeafsProcessing;
		public GUIStoreItemList BuyLeafs;
		public GUIStoreItemList BuyPowerups;
		public GUIStoreBottomBar ShopBottomBar;

		void Awake()
		{
			// the two tabs are a toggle group: turning one on turns the other off.
			TabShop.toggle.onValueChanged.AddListener(isOn => { if (isOn) TabPowerups.toggle.isOn = false; });
			TabPowerups.toggle.onValueChanged.AddListener(isOn => { if (isOn) TabShop.toggle.isOn = false; });
		}
	}
}
