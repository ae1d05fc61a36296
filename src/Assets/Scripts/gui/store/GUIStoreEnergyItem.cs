/*
 * Holds an energy offer's count, price, buy and card buttons, and its ad toggle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.store
{
	public class GUIStoreEnergyItem : MonoBehaviour
	{
		public Text Num;
		public Text Price;
		public GUIButtonScript BtnBuy;
		public GUIButtonScript BtnCard;
		public Toggle toggleAd;
	}
}
