using System;
using System.Collections;
using UnityEngine;

namespace valvidor.piggy.carrot.gui
{
	/// <summary>
	/// The logo screen: plays the fade its animator is triggered to (FadeIn, FadeOut)
	/// and raises onEnterEvent / onExitEvent when the fade has ended.
	/// </summary>
	public class GUILogo : MonoBehaviour
	{
		const float FadeSeconds = 1f;

		public Animator animator;
		public Action onEnterEvent;
		public Action onExitEvent;

		void Update()
		{
			if (animator.GetBool("FadeIn"))
			{
				animator.ResetTrigger("FadeIn");
				animator.Play("LogoFadeIn");
				StartCoroutine(fade(true));
			}
			if (animator.GetBool("FadeOut"))
			{
				animator.ResetTrigger("FadeOut");
				animator.Play("LogoFadeOut");
				StartCoroutine(fade(false));
			}
		}

		IEnumerator fade(bool isEnter)
		{
			yield return new WaitForSeconds(FadeSeconds);
			Action e = isEnter ? onEnterEvent : onExitEvent;
			if (e != null)
			{
				e();
			}
		}
	}
}
