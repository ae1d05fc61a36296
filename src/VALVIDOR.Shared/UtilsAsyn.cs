/*
 * Runs a callback after a number of frames or seconds, using coroutines on
 * AppDelegate.appDelegate. While the static Pause flag is true, nothing is counted and the
 * callback is held back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BBGamelib;
using UnityEngine;

namespace VALVIDOR.Shared {
	public class UtilsAsyn {

		public static bool Pause = false;
		public static void ExecuteAfterFrames(int frames, Action action){
			AppDelegate.appDelegate.StartCoroutine(ExecuteAfterFramesAsyn(frames, action));
		}
		public static void StopAllCoroutines(){
			AppDelegate.appDelegate.StopAllCoroutines();
		}

		// PAUSE-INVARIANT!!!
		static IEnumerator ExecuteAfterFramesAsyn(int frames, Action action){
			// With frames 2, the first decrement happens inside StartCoroutine, so the action runs
			// two frames later; zero or less runs it at once unless paused.
			int leftFrames = frames;
			while (leftFrames > 0) {
				while (Pause) {
					yield return 1;
				}
				leftFrames -= 1;
				yield return 0;
			}
			while (Pause) {
				yield return 1;
			}
			action();
		}

		public static void ExecuteAfterSeconds(float seconds, Action action){
			AppDelegate.appDelegate.StartCoroutine(ExecuteAfterSecondsAsyn(seconds, action));
		}
		// PAUSE-INVARIANT!!!
		static IEnumerator ExecuteAfterSecondsAsyn(float seconds, Action action){
			float elapsed = 0;
			while (elapsed < seconds) {
				while (Pause) {
					yield return 1;
				}
				elapsed += Time.deltaTime;
				yield return 0;
			}
			while (Pause) {
				yield return 1;
			}
			action();
		}
	}
}
