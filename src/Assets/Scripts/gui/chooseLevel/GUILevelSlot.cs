/*
 * A level button whose status decides which stars and whether the lock are shown.
 */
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

		public GameObject[] stars = new GameObject[3];
		public GameObject lockIcon;

		Status _status;

		// a won level shows its 0 to 3 stars, a locked one its lock.
		public Status status
		{
			get { return _status; }
			set
			{
				_status = value;
				for (int i = 0; i < stars.Length; i++)
				{
					// The values played0 to played3 are 0 to 3, which is exactly the star count.
					// For example, played2 lights stars 0 and 1. The unlocked and locked values
					// light none.
					stars[i].SetActive(value <= Status.played3 && i < (int)value);
				}
				lockIcon.SetActive(value == Status.locked);
			}
		}
	}
}
