using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.chooseLevel
{
	public class GUILevelSlot : MonoBehaviour
	{
		public enum Status
		{
			played0,
			played1,
			played2,
			played3,
			unlocked,
			locked
		}

		public Text text;
		public GUIButtonScript btnScript;

		public Status status { get; set; }
	}
}
