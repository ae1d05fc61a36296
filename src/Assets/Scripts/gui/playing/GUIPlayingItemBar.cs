using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.playing
{
	public class GUIPlayingItemBar : MonoBehaviour
	{
		public Animator animator;
		public Button btn;
		public GUIPlayingItemBarContent contentH;
		public GUIPlayingItemBarContent contentV;

		// The animator's part: the Open / Close triggers go to their states; the open bar shows the toggles
		// of its layout (IsHorizontal: contentH, else contentV), the closed bar none.
		void Update()
		{
			if (animator.GetBool("Open"))
			{
				animator.ResetTrigger("Open");
				animator.Play("ItemBarOpen");
			}
			if (animator.GetBool("Close"))
			{
				animator.ResetTrigger("Close");
				animator.Play("ItemBarClose");
			}
			bool isOpen = animator.GetCurrentAnimatorStateInfo(0).IsName("ItemBarOpen");
			bool isHorizontal = animator.GetBool("IsHorizontal");
			contentH.gameObject.SetActive(isOpen && isHorizontal);
			contentV.gameObject.SetActive(isOpen && !isHorizontal);
		}
	}
}
