/*
 * Holds the Toggle of one store tab, which GUIStorePowerupsAndLeaves pairs with the other tab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.store
{
	public class GUIStoreTab : MonoBehaviour
	{
		public Toggle toggle;
	}
}
