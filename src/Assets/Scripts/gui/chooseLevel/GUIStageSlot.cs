using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.chooseLevel
{
	public class GUIStageSlot : MonoBehaviour
	{
		public enum Status
		{
			opened,
			unlocked,
			locked
		}

		public GUIButtonScript btnScript;
		public GUIButtonScript lockBtnScript;
		public Text starText;
		public Text requireText;
		public GameObject particle;

		public Status status { get; set; }
	}
}
