/*
 * Plays each level whose map asset Maps/1, Maps/2, and so on exists, one every five seconds, as a
 * coroutine on the app delegate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using valvidor.piggy.carrot.logic.playing;

public class TestLevels
{
	public TestLevels ()
	{
	}

	public static void StartTest()
	{
		AppDelegate.appDelegate.StartCoroutine(Loop());
	}

	private static IEnumerator Loop()
	{
		for (int id = 0; Resources.Load<TextAsset>("Maps/" + (id + 1)) != null; id ++)
		{
			// Ten levels per stage: id 23 gives stage 2.
			int stageId = Mathf.FloorToInt (id / 10f);

			PMain.Go (stageId, id);

			yield return new WaitForSeconds (5f);
		}
	}
}
