/*
 * The in-game interface. Awake hides its popups and tip. The pause and item-bar buttons are
 * enabled or disabled together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.playing
{
	public class GUIPlaying : MonoBehaviour
	{
		public Text loadingText;
		public Button btnPause;
		public Text stepText;
		public GUIPopGameover popGameover;
		public GUIPopWin popWin;
		public GUIPopPause popPause;
		public GUITip tip;
		public GUIPlayingItemBar itemBar;

		void Awake()
		{
			popGameover.gameObject.SetActive(false);
			popWin.gameObject.SetActive(false);
			popPause.gameObject.SetActive(false);
			tip.gameObject.SetActive(false);
		}

		public void showBtns()
		{
			setBtnsEnabled(true);
		}

		// the buttons slide out to the side (landscape) ...
		public void hideBtnsH()
		{
			// Both hide variants only disable the buttons here. The direction noted in the
			// comments is not applied in this class.
			setBtnsEnabled(false);
		}

		// ... or downwards (portrait-like screens).
		public void hideBtnsV()
		{
			setBtnsEnabled(false);
		}

		void setBtnsEnabled(bool enabled)
		{
			btnPause.interactable = enabled;
			itemBar.btn.interactable = enabled;
		}
	}
}
