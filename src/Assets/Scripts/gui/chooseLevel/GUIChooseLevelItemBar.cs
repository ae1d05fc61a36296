/*
 * Holds the choose-level item bar's button and, for each of the four power-ups, a count text and a
 * canvas group.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.chooseLevel
{
	public class GUIChooseLevelItemBar : MonoBehaviour
	{
		public Button bar;
		public Text itemFireballText;
		public Text itemWoodText;
		public Text itemShieldText;
		public Text itemFrostText;
		public CanvasGroup itemFireballCanvasGroup;
		public CanvasGroup itemWoodCanvasGroup;
		public CanvasGroup itemShieldCanvasGroup;
		public CanvasGroup itemFrostCanvasGroup;
	}
}
