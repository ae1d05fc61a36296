/*
 * Holds the loading page's progress bar and error text, without behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui
{
	public class GUILoadingPage : MonoBehaviour
	{
		public GUILoadingBar loadingBar;
		public Text errorTxt;
	}
}
