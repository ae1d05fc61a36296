using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui
{
	/// <summary>
	/// The rate-the-app dialog: OK (the logic adds the store link) and btnClose dismiss it.
	/// </summary>
	public class GUIAlert : MonoBehaviour
	{
		public Button OK;
		public Button btnClose;
		public Text txtEn;
		public Text txtCn;

		void Awake()
		{
			OK.onClick.AddListener(close);
			btnClose.onClick.AddListener(close);
		}

		public void open()
		{
			gameObject.SetActive(true);
		}

		public void close()
		{
			gameObject.SetActive(false);
		}
	}
}
