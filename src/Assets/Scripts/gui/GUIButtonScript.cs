using System;
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui
{
	/// <summary>
	/// A button that calls onClickCall with itself, carrying the parameters its caller gave it.
	/// </summary>
	public class GUIButtonScript : MonoBehaviour
	{
		public Button button;
		public int intParameter;
		public string stringParameter;
		public Action<GUIButtonScript> onClickCall;

		void Awake()
		{
			button.onClick.AddListener(click);
		}

		public void click()
		{
			if (button.interactable && onClickCall != null)
			{
				onClickCall(this);
			}
		}
	}
}
