using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.chooseLevel
{
	/// <summary>
	/// The power-up counts at the bottom of the levels dialog.
	/// </summary>
	public class GUILevelsItemBar : MonoBehaviour
	{
		public Text fireabllText;
		public Text woodText;
		public Text shieldText;
		public Text frostText;
	}
}
