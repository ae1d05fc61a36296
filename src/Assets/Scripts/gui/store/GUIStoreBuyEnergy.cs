/*
 * Holds the buy-energy pane: a pack's price, its power-up counts and its button, plus a free and a
 * paid energy item.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.store
{
	public class GUIStoreBuyEnergy : MonoBehaviour
	{
		public Text SpbPrice;
		public Text SpbFireballNum;
		public Text SpbWoodNum;
		public Text SpbShieldNum;
		public Text SpbFrostNum;
		public GUIButtonScript SpbButton;
		public GUIStoreEnergyItem ItemFree;
		public GUIStoreEnergyItem ItemPaid;
	}
}
