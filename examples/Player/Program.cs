// Plays the Unity player's part for the game: the scene's root objects, 60 frames a second of game time,
// and the commands read from stdin (wait, click, touch, show, call, quit).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BBGamelib;
using UnityEngine;
using VALVIDOR.Ads2;
using valvidor.piggy.carrot.gui;

static class Program
{
	const float FrameTime = 1f / 60;

	static void Main()
	{
		// Both the thread default and the current culture are set to invariant, so number parsing
		// and printing use '.' whatever the machine's locale is.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// touch scales its coordinates by Screen.height, so the 640 set here enters every touch
		// position.
		Screen.SetResolution(1136, 640, true);

		new GameObject("AdsManager").AddComponent<AdsManager>();
		new GameObject("AppDelegate").AddComponent<AppDelegate>();

		string line;
		// The loop ends at the end of stdin, when the engine asks to quit, or when run returns
		// false, which happens only for quit.
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			// The line is split into at most two parts, the command and the rest. For example,
			// "touch 100 200" gives "touch" and "100 200".
			var args = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines that start with # are skipped without being echoed.
			if (args.Length == 0 || args[0].StartsWith("#"))
				continue;
			Console.WriteLine("> " + line.Trim());
			// A failing command, such as a malformed number or a touch with one coordinate, prints
			// its exception, and reading goes on with the next line.
			try
			{
				if (!run(args[0], args.Length > 1 ? args[1].Trim() : ""))
					break;
			}
			catch (Exception e)
			{
				Console.WriteLine("Player: " + e);
			}
		}
		// The engine is shut down on every way out of the loop.
		Engine.Quit();
	}

	static bool run(string command, string arg)
	{
		switch (command)
		{
		case "wait":
			wait(float.Parse(arg, CultureInfo.InvariantCulture));
			return true;
		case "click":
			click(arg);
			// One frame is stepped after the click so that whatever the click started gets an
			// update before the next command.
			wait(FrameTime);
			return true;
		case "touch":
			// Two numbers are needed. With fewer, xy[1] throws and Main reports the exception.
			var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
			touch(new Vector2(xy[0], xy[1]));
			return true;
		case "show":
			show();
			return true;
		case "call":
			call(arg);
			return true;
		case "quit":
			return false;
		}
		// An unknown command is only reported; returning true keeps the loop reading.
		Console.WriteLine("Player: unknown command " + command);
		return true;
	}

	static void wait(float seconds)
	{
		// Seconds are rounded to whole frames, with at least one: "wait 0.5" steps 30 frames and
		// "wait 0" steps 1. The loop stops early once a quit is requested.
		for (int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime)); frames > 0 && !Engine.quitRequested; frames--)
			Engine.Step(FrameTime);
	}

	static void click(string path)
	{
		var go = GameObject.Find(path);
		// A missing or inactive object is reported instead of clicked.
		if (go == null || !go.activeInHierarchy)
		{
			Console.WriteLine("Player: no active object " + path);
			return;
		}
		var script = go.GetComponent<GUIButtonScript>();
		// A GUIButtonScript's button takes precedence over a Button on the same object. A toggle
		// is flipped only when neither is found.
		var button = script != null ? script.button : go.GetComponent<UnityEngine.UI.Button>();
		var toggle = go.GetComponent<UnityEngine.UI.Toggle>();
		if (button != null)
		{
			if (!button.interactable)
				Console.WriteLine("Player: " + path + " is not interactable");
			else
				button.onClick.Invoke();
		}
		else if (toggle != null)
			toggle.isOn = !toggle.isOn;
		else
			Console.WriteLine("Player: nothing to click at " + path);
	}

	/// <summary>
	/// The given point is in the director's window units and is scaled by Screen.height /
	/// winSize.y. With winSize.y 320, (100, 50) becomes (200, 100). Began and Ended each get their
	/// own frame.
	/// </summary>
	static void touch(Vector2 window)
	{
		var screen = window * (Screen.height / CCDirector.sharedDirector.winSize.y);
		Input.AddTouch(screen, TouchPhase.Began);
		Engine.Step(FrameTime);
		Input.AddTouch(screen, TouchPhase.Ended);
		Engine.Step(FrameTime);
	}

	static void show()
	{
		var gui = GameObject.Find("AppDelegate/gui");
		if (gui != null)
			showObject(gui.transform, "AppDelegate/gui");
		// runningScene may be null before a scene is presented, so the node tree is printed only
		// when one exists.
		var scene = CCDirector.sharedDirector.runningScene;
		if (scene != null)
			showNode(scene, "");
	}

	static void showObject(Transform t, string path)
	{
		// An object with activeSelf false is skipped together with all of its children.
		if (!t.gameObject.activeSelf)
			return;
		var text = t.gameObject.GetComponent<UnityEngine.UI.Text>();
		Console.WriteLine("gui " + path + (text != null && !string.IsNullOrEmpty(text.text) ? " \"" + text.text + "\"" : ""));
		for (int i = 0; i < t.childCount; i++)
			showObject(t.GetChild(i), path + "/" + t.GetChild(i).gameObject.name);
	}

	static void showNode(CCNode node, string indent)
	{
		// An invisible node hides its whole subtree from the listing.
		if (!node.visible)
			return;
		// A child's position is relative to its parent, so it is converted to world space. A root
		// node prints its own position.
		var pos = node.parent == null ? node.position : node.parent.convertToWorldSpace(node.position);
		// The image name is printed only for node types that have a public field named imageName
		// holding a string.
		var image = node.GetType().GetField("imageName")?.GetValue(node) as string;
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "node {0}{1}{2} at ({3:0},{4:0})",
			indent, node.GetType().Name, image != null ? " " + image : "", pos.x, pos.y)
			+ (node is CCLabelProtocol label ? " \"" + label.text + "\"" : ""));
		if (node.children != null)
			foreach (CCNode child in node.children)
				showNode(child, indent + "  ");
	}

	static void call(string typeAndMethod)
	{
		// The split is at the last dot: "A.B.C" looks up type "A.B" and method "C". Without a dot,
		// dot is -1, Substring throws, and Main reports it.
		int dot = typeAndMethod.LastIndexOf('.');
		var typeName = typeAndMethod.Substring(0, dot);
		// The type is matched by short or full name among the types of AppDelegate's assembly.
		// Only parameterless public static methods can be called.
		var type = typeof(AppDelegate).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
		var method = type?.GetMethod(typeAndMethod.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static, Type.EmptyTypes);
		if (method == null)
			Console.WriteLine("Player: no public static method " + typeAndMethod);
		else
			method.Invoke(null, null);
	}
}
