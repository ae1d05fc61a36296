using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui
{
	/// <summary>
	/// The "new game" cross-promotion button: the ad image is put under mask.
	/// </summary>
	public class GUIHomeNewGameButton : MonoBehaviour
	{
		public Image mask;
		public Button selfBtn;
	}
}
