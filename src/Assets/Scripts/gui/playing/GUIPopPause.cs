/*
 * The pause popup. open activates it and plays PauseOpen; close plays PauseClose.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.playing
{
	public class GUIPopPause : MonoBehaviour
	{
		public Button btnResume;
		public Button btnClose;
		public Button btnBack;
		public Button btnRestart;
		public Button btnAd;
		public Toggle btnMusic;
		public Animator animator;
		public Image adMask;

		void Update()
		{
			// the close animation ends hidden.
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("PauseClose"))
			{
				gameObject.SetActive(false);
			}
		}

		public void open()
		{
			gameObject.SetActive(true);
			animator.Play("PauseOpen");
		}

		public void close()
		{
			// The object is deactivated in a later Update that sees this state, not here.
			animator.Play("PauseClose");
		}
	}
}
