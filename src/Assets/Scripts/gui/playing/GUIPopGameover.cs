/*
 * The game-over popup. open shows it and plays GameoverOpen, and Update deactivates it once the
 * animator is in GameoverClose.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.playing
{
	public class GUIPopGameover : MonoBehaviour
	{
		public Button btnBack;
		public Button btnRestart;
		public Animator animator;

		void Update()
		{
			// the close animation ends hidden.
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("GameoverClose"))
			{
				gameObject.SetActive(false);
			}
		}

		public void open()
		{
			gameObject.SetActive(true);
			animator.Play("GameoverOpen");
		}
	}
}
