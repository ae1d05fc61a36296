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

		Status _status;

		// an opened stage shows its stars; the others the lock and the leaves or stars they need.
		public Status status
		{
			get { return _status; }
			set
			{
				_status = value;
				starText.gameObject.SetActive(value == Status.opened);
				requireText.gameObject.SetActive(value != Status.opened);
				lockBtnScript.gameObject.SetActive(value != Status.opened);
			}
		}
	}
}
