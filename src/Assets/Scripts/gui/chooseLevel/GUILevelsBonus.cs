/*
 * A chest in the levels dialog. Setting state is all it takes to update the view: the button, the
 * lock and the opened look all follow from it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.chooseLevel
{
	/// <summary>
	/// A chest of the levels dialog: it can be opened only while unlocked.
	/// </summary>
	public class GUILevelsBonus : MonoBehaviour
	{
		public enum kItemType
		{
			fireball,
			wood,
			shield,
			frost,
			leaves1,
			leaves2,
			leaves3,
			leaves4,
			leaves5
		}

		public enum kState
		{
			hasGotten,
			unlocked,
			locked
		}

		public GUIButtonScript btnScript;
		public Text starNum;
		public bool isDirty;
		public GameObject lockIcon;
		public GameObject opened;

		kState _state;

		public kItemType itemType { get; set; }

		public kState state
		{
			get { return _state; }
			set
			{
				_state = value;
				// Only an unlocked chest can be clicked. A locked one shows its lock and a
				// collected one shows opened, while an unlocked one shows neither.
				btnScript.button.interactable = (value == kState.unlocked);
				lockIcon.SetActive(value == kState.locked);
				opened.SetActive(value == kState.hasGotten);
			}
		}
	}
}
