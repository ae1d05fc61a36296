/*
 * The win popup. open plays WinOpen, hides the bonus and all stars, and restarts the star
 * coroutine. That coroutine lights one star every 0.4 seconds, then waits 0.4 more and raises
 * onStarsAnimeEnd. Update hides the popup once the animator reaches WinClose. hasBonus and hasAd
 * read and set whether their objects are active.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.playing
{
	/// <summary>
	/// The win popup: shows its stars one by one, then raises onStarsAnimeEnd.
	/// </summary>
	public class GUIPopWin : MonoBehaviour
	{
		const float StarSeconds = 0.4f;

		public Button btnBack;
		public Button btnRestart;
		public Button btnNext;
		public Button btnAd;
		public Animator animator;
		public Animator btnAdAnimator;
		public Image[] stars = new Image[3];
		public Image bonus;
		public Action onStarsAnimeEnd;

		public bool hasBonus
		{
			get { return bonus.gameObject.activeSelf; }
			set { bonus.gameObject.SetActive(value); }
		}

		public bool hasAd
		{
			get { return btnAd.gameObject.activeSelf; }
			set { btnAd.gameObject.SetActive(value); }
		}

		void Update()
		{
			// the close animation ends hidden.
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("WinClose"))
			{
				gameObject.SetActive(false);
			}
		}

		public void open(int starNum)
		{
			gameObject.SetActive(true);
			animator.Play("WinOpen");
			hasBonus = false;
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i].gameObject.SetActive(false);
			}
			// Reopening stops any running star sequence, so stars from an earlier open can't
			// appear late.
			StopAllCoroutines();
			StartCoroutine(starsAnime(starNum));
		}

		IEnumerator starsAnime(int starNum)
		{
			// starNum is capped by the stars array. With 2, stars appear at 0.4 and 0.8 seconds
			// and the event fires at 1.2 seconds. With 0, the event fires at 0.4 seconds.
			for (int i = 0; i < starNum && i < stars.Length; i++)
			{
				yield return new WaitForSeconds(StarSeconds);
				stars[i].gameObject.SetActive(true);
			}
			yield return new WaitForSeconds(StarSeconds);
			if (onStarsAnimeEnd != null)
			{
				onStarsAnimeEnd();
			}
		}
	}
}
