// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (no engine here): owner object, enabled, coroutines; Engine sends the messages.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject
		{
			get { return _gameObject; }
			internal set { _gameObject = value; }
		}

		public Transform transform { get { return _gameObject?._transform; } }

		internal override string GetName() { return _gameObject is null ? _name : _gameObject.name; }
		internal override void SetName(string value) { if (_gameObject is null) _name = value; else _gameObject.name = value; }

		public T GetComponent<T>() { return _gameObject is null ? default(T) : _gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb && mb.awoken && !destroyed && _gameObject != null && _gameObject.activeInHierarchy)
					Engine.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && !destroyed && !(_gameObject is null) && _gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		public void StopCoroutine(Coroutine routine)
		{
			if (!(routine is null) && ReferenceEquals(routine.owner, this)) routine.done = true;
		}

		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}
}
