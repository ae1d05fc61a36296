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

		void Awake()
		{
			levelsDialog.btnClose.onClick.AddListener(showUI);
		}

		// the levels dialog covers the screen's UI (it has its own bottom bar).
		public void openLevelsDialog()
		{
			levelsDialog.open();
			hideUI();
		}

		public void closeLevelsDialog()
		{
			levelsDialog.close();
			showUI();
		}

		// no clips here: the HideUI/ShowUI animations end with the UI hidden/shown.
		public void hideUI()
		{
			animator.ResetTrigger("ShowUI");
			animator.SetTrigger("HideUI");
			setUIActive(false);
		}

		public void showUI()
		{
			animator.ResetTrigger("HideUI");
			animator.SetTrigger("ShowUI");
			setUIActive(true);
		}

		void setUIActive(bool active)
		{
			btnBack.gameObject.SetActive(active);
			infoBar.gameObject.SetActive(active);
			itemBar.gameObject.SetActive(active);
			stagesScroller.gameObject.SetActive(active);
		}
	}
}
