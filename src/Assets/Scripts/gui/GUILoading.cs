/*
 * Shows the loading gate. Half a second after close, onCloseEvent is raised; half a second after
 * open, the gate is hidden and then onOpenEvent is raised. Each call stops the move still pending,
 * so only the latest call finishes.
 */
using System;
using System.Collections;
using UnityEngine;

namespace valvidor.piggy.carrot.gui
{
	/// <summary>
	/// The loading gate: active while it is closed (or moving).
	/// </summary>
	public class GUILoading : MonoBehaviour
	{
		const float MoveSeconds = 0.5f;

		public Action onCloseEvent;
		public Action onOpenEvent;

		public void close()
		{
			// The object is activated first because Unity cannot start a coroutine on an inactive
			// object.
			gameObject.SetActive(true);
			StopAllCoroutines();
			StartCoroutine(closing());
		}

		public void open()
		{
			gameObject.SetActive(true);
			StopAllCoroutines();
			StartCoroutine(opening());
		}

		IEnumerator closing()
		{
			yield return new WaitForSeconds(MoveSeconds);
			if (onCloseEvent != null)
			{
				onCloseEvent();
			}
		}

		IEnumerator opening()
		{
			yield return new WaitForSeconds(MoveSeconds);
			gameObject.SetActive(false);
			if (onOpenEvent != null)
			{
				onOpenEvent();
			}
		}
	}
}
