using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.store
{
	/// <summary>
	/// The waiting pane while the store initializes: a spinner, or the failure message.
	/// </summary>
	public class GUIStoreProcessing : MonoBehaviour
	{
		/// <summary>
		/// Both are assigned in the editor; this class carries no behaviour.
		/// </summary>
		public Image Processing;
		public Text Message;
	}
}
