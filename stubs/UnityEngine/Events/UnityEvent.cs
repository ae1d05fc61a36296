// Stand-in for UnityEngine.Events (no engine here): UnityAction delegates and UnityEvent with runtime listeners (AddListener, RemoveListener, Invoke).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	/// <summary>
	/// Only runtime listeners are kept here; Unity's UnityEvent also runs the persistent listeners
	/// set in the Inspector.
	/// </summary>
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> listeners = new List<Delegate>();

		internal void add(Delegate call) { if (!(call is null)) listeners.Add(call); }
		internal void remove(Delegate call) { listeners.RemoveAll(d => d.Equals(call)); }

		// Listeners added or removed while it fires count from the next Invoke.
		internal Delegate[] snapshot() { return listeners.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { add(call); }
		public void RemoveListener(UnityAction call) { remove(call); }
		public void Invoke() { foreach (UnityAction d in snapshot()) d(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { add(call); }
		public void RemoveListener(UnityAction<T0> call) { remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in snapshot()) d(arg0); }
	}
}
