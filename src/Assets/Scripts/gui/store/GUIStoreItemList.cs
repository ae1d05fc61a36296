/*
 * Holds the item rows of a store list, five by default.
 */
using UnityEngine;

namespace valvidor.piggy.carrot.gui.store
{
	public class GUIStoreItemList : MonoBehaviour
	{
		public GUIStoreItem[] Items = new GUIStoreItem[5];
	}
}
