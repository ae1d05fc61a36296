// Stand-in for the SDKs' main-thread executors (not Unity API): the ad and store stand-ins run their callbacks in the Update of a later frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal sealed class EventExecutor : MonoBehaviour
	{
		static EventExecutor _instance;
		static readonly Queue<KeyValuePair<int, Action>> _queue = new Queue<KeyValuePair<int, Action>>();

		// Runs the action in the Update of a frame after the current one.
		public static void ExecuteInUpdate(Action action)
		{
			if (_instance == null)
			{
				_queue.Clear();
				var go = new GameObject("EventExecutor");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<EventExecutor>();
			}
			_queue.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, action));
		}

		void Update()
		{
			int frame = Time.frameCount;
			while (_queue.Count > 0 && _queue.Peek().Key < frame)
				_queue.Dequeue().Value();
		}
	}
}
