using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.chooseLevel
{
	/// <summary>
	/// The bottom bar of the levels dialog when the game sells items: energy and leaves too.
	/// </summary>
	public class GUILevelsItemBarIAP : GUILevelsItemBar
	{
		public Text energyText;
		public Text leafText;
	}
}
