/*
 * The levels dialog of a stage. It has ten slots, two chests, and one of two bottom bars chosen by
 * the store flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.chooseLevel
{
	/// <summary>
	/// The levels of a stage (animator state LevelsDialogClose while closed).
	/// </summary>
	public class GUILevelsDialog : MonoBehaviour
	{
		public GUILevelSlot[] slots = new GUILevelSlot[10];
		public GUILevelsBonus bonus1;
		public GUILevelsBonus bonus2;
		public GUILevelsItemBarIAP itemBarHasIAP;
		public GUILevelsItemBar itemBarNoIAP;
		public Animator animator;
		public Button btnClose;

		void Awake()
		{
			// GUIChooseLevel adds showUI to this same button, so both listeners run on a click.
			btnClose.onClick.AddListener(close);
		}

		public void open()
		{
			gameObject.SetActive(true);
			// The bar is chosen again on every open, so a change of GUIConfig.HasIap takes effect
			// at the next open.
			itemBarHasIAP.gameObject.SetActive(GUIConfig.HasIap);
			itemBarNoIAP.gameObject.SetActive(!GUIConfig.HasIap);
			animator.Play("LevelsDialogOpen");
		}

		public void close()
		{
			animator.Play("LevelsDialogClose");
			// The object is deactivated right after the close state is played, leaving the
			// animator in LevelsDialogClose.
			gameObject.SetActive(false);
		}
	}
}
