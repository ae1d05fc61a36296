/*
 * Holds references to the home screen's controls for other code to wire up. It has no behaviour of
 * its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui
{
	public class GUIHome : MonoBehaviour
	{
		public Toggle toggleMusic;
		public Button btnDebug;
		public CanvasGroup btnDebugCanvasGroup;
		public GUIHomeNewGameButton btnNewGame;
		public Button btnExit;
		public Button btnFullscreen;
	}
}
