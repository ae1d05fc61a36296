/*
 * Holds the count texts of the store's bottom bar: four power-ups and leaves.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.store
{
	public class GUIStoreBottomBar : MonoBehaviour
	{
		public Text FireballNum;
		public Text WoodNum;
		public Text ShieldNum;
		public Text FrostNum;
		public Text LeafNum;
	}
}
