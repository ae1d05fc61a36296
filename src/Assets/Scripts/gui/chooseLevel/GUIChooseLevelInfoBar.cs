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

		void Awake()
		{
			// the countdown sits in the energy timer, and shows with it.
			barEnergyTimeText.transform.SetParent(barEnergyTime.transform, false);
		}
	}
}
