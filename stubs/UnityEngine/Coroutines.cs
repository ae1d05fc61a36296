// Stand-in for UnityEngine's YieldInstruction, Coroutine, WaitForSeconds and AsyncOperation (no engine here): what a coroutine may yield; Engine resumes them.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int waitFrame;          // resume only in a later frame than this
		internal double waitUntilTime;   // and not before this game time
		internal AsyncOperation waitOperation;
		internal Coroutine waitChild;    // and not before this nested coroutine has ended
		internal Coroutine waiter;       // the coroutine that waits for this one

		internal Coroutine() { }
	}

	// Waits game time (Time.time), as Unity's scaled time.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		bool _isDone;

		public bool isDone { get { return _isDone; } }
		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			_isDone = true;
			completed?.Invoke(this);
		}
	}
}
