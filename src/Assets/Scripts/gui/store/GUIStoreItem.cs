/*
 * Holds a store item's price, count, buy and card buttons, and the group of its buy button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.store
{
	public class GUIStoreItem : MonoBehaviour
	{
		public Text Price;
		public Text Num;
		public GUIButtonScript BtnBuy;
		public GUIButtonScript BtnCard;
		public CanvasGroup BuyButtonGroup;
	}
}
