// Stand-in for UnityEngine.Input (no engine here): touches that the player or a test injects with Input.AddTouch, seen during the next frame; the mouse follows them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public class Input
	{
		static readonly List<Touch> pending = new List<Touch>();
		static Touch[] current = new Touch[0];
		static Vector2 lastPosition;
		static Vector3 mouse;

		// Driver API (not Unity): a touch for the next Engine.Step only.
		public static void AddTouch(Vector2 screenPosition, TouchPhase phase)
		{
			bool moving = phase != TouchPhase.Began;
			pending.Add(new Touch
			{
				fingerId = pending.Count,
				position = screenPosition,
				deltaPosition = moving ? screenPosition - lastPosition : Vector2.zero,
				phase = phase,
				tapCount = 1,
			});
			lastPosition = screenPosition;
		}

		public static int touchCount { get { return current.Length; } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= current.Length) throw new ArgumentException("Index out of bounds.");
			return current[index];
		}

		public static Vector3 mousePosition { get { return mouse; } }

		internal static void BeginFrame()
		{
			current = pending.ToArray();
			pending.Clear();
			if (current.Length > 0) mouse = current[current.Length - 1].position;
		}

		internal static void EndFrame() { current = new Touch[0]; }

		internal static void Reset()
		{
			pending.Clear();
			current = new Touch[0];
			lastPosition = Vector2.zero;
			mouse = Vector3.zero;
		}
	}
}
