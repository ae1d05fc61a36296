using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.chooseLevel
{
	public class GUIChooseLevelInfoBar : MonoBehaviour
	{
		public Text barLeafText;
		public Button barLeafButton;
		public Button barEnergyButton;
		public Text barEnergyText;
		public Image barEnergyTime;
		public Text barEnergyTimeText;
		public Text barStarText;
	}
}
