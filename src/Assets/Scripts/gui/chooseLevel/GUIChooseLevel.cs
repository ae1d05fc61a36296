using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.chooseLevel
{
	public class GUIChooseLevel : MonoBehaviour
	{
		public Animator animator;
		public Button btnBack;
		public Button btnAd;
		public Animator btnAdAnimator;
		public GUIChooseLevelInfoBar infoBar;
		public GUIChooseLevelItemBar itemBar;
		public GUIStagesScroller stagesScroller;
		public GUILevelsDialog levelsDialog;

		public void openLevelsDialog()
		{
			levelsDialog.open();
		}

		public void closeLevelsDialog()
		{
			levelsDialog.close();
		}

		public void hideUI()
		{
			animator.ResetTrigger("ShowUI");
			animator.SetTrigger("HideUI");
		}

		public void showUI()
		{
			animator.ResetTrigger("HideUI");
			animator.SetTrigger("ShowUI");
		}
	}
}
