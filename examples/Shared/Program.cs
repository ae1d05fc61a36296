// Runs the VALVIDOR.Shared helpers that the game itself does not call, as another game would: a swipe controller,
// a one-shot touch over a background touch (BBUITouchPriority), the timer helpers of UtilsExt and UtilsAsyn's pause.
using System;
using BBGamelib;
using UnityEngine;
using VALVIDOR.Shared;

// The game's AppDelegate (UtilsAsyn runs its coroutines on it) with this example's scene instead of the game's.
class SharedApp : AppDelegate
{
	/// <summary>
	/// applicationDidFinishLaunching sets this field. Main adds its nodes to it only after the
	/// first frames have been stepped.
	/// </summary>
	public static CCScene scene;

	/// <summary>
	/// This replaces the game's start-up: the director is wired to the view and window inherited
	/// from AppDelegate, and presents an empty scene.
	/// </summary>
	public override void applicationDidFinishLaunching()
	{
		_director = CCDirector.sharedDirector;
		_director.view = _view;
		_window.rootViewController = _director;
		_director.presentScene(scene = new CCScene());
	}
}

static class Program
{
	static void Main()
	{
		Screen.SetResolution(1136, 640, true);
		new GameObject("SharedApp").AddComponent<SharedApp>();
		// Six frames run before anything else, so the app can launch and scene can be set before
		// Main uses it.
		step(0.1f);

		var swipe = new GameObject("Swipe").AddComponent<SwipeController>();
		swipe.addHandleSwipeDelegate(direction => Console.WriteLine("swipe " + direction));
		// Each drag starts at the screen centre. The handler prints the direction the swipe
		// controller reports.
		drag("right", new Vector2(300, 0));
		drag("left", new Vector2(-300, 0));
		drag("up", new Vector2(0, 300));
		drag("down", new Vector2(0, -300));
		// This drag covers 60 units where the others cover 300.
		drag("short", new Vector2(60, 0));

		var background = new CCNode { contentSize = CCDirector.sharedDirector.winSize };
		// The button is 200 by 100, anchored at its middle and placed at the centre. Taps at (568,
		// 320) therefore fall on both the button and the full-screen background.
		var button = new CCNode { contentSize = new Vector2(200, 100), anchorPoint = new Vector2(0.5f, 0.5f), position = new Vector2(568, 320) };
		SharedApp.scene.addChild(background);
		SharedApp.scene.addChild(button);
		var priority = BBUITouchPriority.L2;
		// The background gets the background priority of level L2 and the one-shot gets the button
		// priority, so three taps on the shared point show how the two touches interact.
		BBUITouch.AddTouchEndToNode(background, () => Console.WriteLine("background touched")).touchPriority = priority.TH_PRT_BG;
		BBUIOneShotEndTouch.AddTouchEndToNode(button, () => Console.WriteLine("one-shot touched"), priority.TH_PRT_BTN);
		for (int i = 1; i <= 3; i++)
		{
			Console.WriteLine("tap " + i + " on the one-shot");
			tap(new Vector2(568, 320));
		}

		var box = new CCNode();
		var mover = new CCNode();
		box.addChild(mover);
		SharedApp.scene.addChild(box);
		// The move takes 2 seconds for 200 units, so it covers 100 units a second while it runs.
		mover.runAction(new CCMoveBy(2, new Vector2(200, 0)));
		step(0.5f);
		Console.WriteLine("moving: x " + Mathf.RoundToInt(mover.position.x));
		// The calls go through box, and mover is reached as its child.
		box.PauseTimersForHierarchy();
		step(1);
		Console.WriteLine("paused 1 s: x " + Mathf.RoundToInt(mover.position.x));
		box.ResumeTimersForHierarchy();
		step(0.5f);
		Console.WriteLine("resumed 0.5 s: x " + Mathf.RoundToInt(mover.position.x));
		box.StopTimersForHierarchy();
		step(1);
		Console.WriteLine("stopped 1 s: x " + Mathf.RoundToInt(mover.position.x));

		// start is taken before pausing, so the printed time includes the 2 seconds spent paused.
		float start = Time.time;
		UtilsAsyn.Pause = true;
		UtilsAsyn.ExecuteAfterSeconds(1, () => Console.WriteLine("after 1 s of unpaused time: at " + (Time.time - start).ToString("0.0") + " s"));
		step(2);
		Console.WriteLine("UtilsAsyn.Pause off at 2.0 s");
		UtilsAsyn.Pause = false;
		step(2);
		Engine.Quit();
	}

	static void step(float seconds)
	{
		// Seconds are rounded to frames of 1/60: 0.1 gives 6 frames. Unlike the player's wait, 0
		// gives no frame at all.
		for (int frames = Mathf.RoundToInt(seconds * 60); frames > 0; frames--)
			Engine.Step(1f / 60);
	}

	static void drag(string name, Vector2 delta)
	{
		var from = new Vector2(568, 320);
		Console.WriteLine("drag " + name + " by " + delta);
		// A drag is three touches, each followed by a frame: Began at the centre, Moved half way,
		// and Ended at the full delta.
		Input.AddTouch(from, TouchPhase.Began);
		Engine.Step(1f / 60);
		Input.AddTouch(from + delta / 2, TouchPhase.Moved);
		Engine.Step(1f / 60);
		Input.AddTouch(from + delta, TouchPhase.Ended);
		Engine.Step(1f / 60);
	}

	static void tap(Vector2 position)
	{
		Input.AddTouch(position, TouchPhase.Began);
		Engine.Step(1f / 60);
		Input.AddTouch(position, TouchPhase.Ended);
		Engine.Step(1f / 60);
	}
}
