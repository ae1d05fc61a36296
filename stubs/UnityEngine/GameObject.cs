// Stand-in for UnityEngine.GameObject (no engine here): name, active state, layer, tag, components (AddComponent wires the scene's references), Find by path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		internal bool assetRoot; // root of a loaded prefab (or of a copy being built): not in the scene, gets no messages

		/// <summary>
		/// Any int is kept here, unlike Unity, whose layer setter rejects values outside 0 to 31
		/// with an error and leaves the layer unchanged.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is accepted here, unlike Unity, whose tag setter throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			_name = name;
			_transform = new Transform();
			_transform.gameObject = this;
			components.Add(_transform);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (var t = _transform; !(t is null); t = t._parent)
				{
					var go = t.gameObject;
					if (!go._activeSelf || go.assetRoot || go.destroyed) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value || destroyed) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now) Engine.ActiveChanged(this, now);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) { return AddComponent(componentType, true); }

		internal Component AddComponent(Type type, bool wire)
		{
			if (type is null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (typeof(RectTransform).IsAssignableFrom(type))
			{
				MakeRectTransform();
				return _transform;
			}
			if (typeof(Transform).IsAssignableFrom(type))
				return _transform;
			if (wire)
				foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
					if (GetComponent(req.m_Type0) is null)
						AddComponent(req.m_Type0, true);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
			if (wire) Engine.Wire(c);
			if (c is MonoBehaviour b && activeInHierarchy) Engine.AwakeAndEnable(b);
			return c;
		}

		// Unity swaps the Transform for a RectTransform when a UI component arrives.
		internal void MakeRectTransform()
		{
			var old = _transform;
			if (old is RectTransform) return;
			var rt = new RectTransform();
			rt.gameObject = this;
			rt._parent = old._parent;
			rt._localPosition = old._localPosition;
			rt._localRotation = old._localRotation;
			rt._localScale = old._localScale;
			rt._eulerHint = old._eulerHint;
			rt._children.AddRange(old._children);
			foreach (var child in rt._children) child._parent = rt;
			if (!(old._parent is null)) old._parent._children[old._parent._children.IndexOf(old)] = rt;
			components[components.IndexOf(old)] = rt;
			_transform = rt;
			old.destroyed = true;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		// "name" finds any active object so named; "a/b/c" an active c under b under a (a anywhere); "/a/b" wants a at the root.
		public static GameObject Find(string name)
		{
			if (name is null) return null;
			bool rooted = name.StartsWith("/");
			var parts = name.TrimStart('/').Split('/');
			foreach (var root in Engine.RootObjects())
			{
				var found = rooted ? Transform.Match(root.transform, parts, 0, true) : findBelow(root.transform, parts);
				if (!(found is null)) return found.gameObject;
			}
			return null;
		}

		static Transform findBelow(Transform t, string[] parts)
		{
			if (!t.gameObject._activeSelf) return null;
			var found = Transform.Match(t, parts, 0, true);
			if (!(found is null)) return found;
			foreach (var child in t._children)
			{
				found = findBelow(child, parts);
				if (!(found is null)) return found;
			}
			return null;
		}
	}
}
