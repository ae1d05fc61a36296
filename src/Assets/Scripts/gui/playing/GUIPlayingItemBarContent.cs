/*
 * Holds the four power-up toggles of an item-bar layout and their count texts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.playing
{
	public class GUIPlayingItemBarContent : MonoBehaviour
	{
		public Toggle itemFireball;
		public Toggle itemWooed;
		public Toggle itemShield;
		public Toggle itemFrost;
		public Text itemFireballText;
		public Text itemWoodText;
		public Text itemShieldText;
		public Text itemFrostText;
	}
}
