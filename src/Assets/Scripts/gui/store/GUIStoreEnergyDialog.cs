/*
 * Holds the energy dialog's close button and the two panes that GUIStore switches between.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.store
{
	public class GUIStoreEnergyDialog : MonoBehaviour
	{
		public Button BtnClose;
		public GUIStoreProcessing Processing;
		public GUIStoreBuyEnergy BuyEnergy;
	}
}
