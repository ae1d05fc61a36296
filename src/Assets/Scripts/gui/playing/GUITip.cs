using System;
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.playing
{
	/// <summary>
	/// The tutorial tip: one of its steps is shown; a click anywhere on it (btn) raises onClickEvent.
	/// </summary>
	public class GUITip : MonoBehaviour
	{
		public Image[] steps = new Image[4];
		public Button btn;
		public Action onClickEvent;

		void Awake()
		{
			btn.onClick.AddListener(click);
		}

		void click()
		{
			if (onClickEvent != null)
			{
				onClickEvent();
			}
		}
	}
}
