// Stand-in for UnityEngine.Object (no engine here): name, Unity's "destroyed equals null", Destroy, DontDestroyOnLoad, Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		int _id = ++_nextId;
		internal string _name = "";
		internal bool destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return _name; }
		internal virtual void SetName(string value) { _name = value; }

		// Unity compares with null as "destroyed or never there".
		internal static bool IsAlive(Object o) { return !(o is null) && !o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = x is null, yNull = y is null;
			if (xNull && yNull) return true;
			if (yNull) return !IsAlive(x);
			if (xNull) return !IsAlive(y);
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object other)
		{
			if (other is null) return !IsAlive(this);
			return other is Object o && this == o;
		}

		public override int GetHashCode() { return _id; }

		public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		// Unity destroys at the end of the current frame; outside a frame (setup, tests) at once.
		public static void Destroy(Object obj)
		{
			if (obj is null) return;
			if (Engine.inStep) Engine.DestroyLater(obj);
			else Engine.DestroyNow(obj);
		}

		// No scenes are loaded or unloaded here, so every object already survives.
		public static void DontDestroyOnLoad(Object target) { }

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object Instantiate(Object original)
		{
			if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return Engine.CloneGameObject(go, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
			if (original is Component c)
			{
				var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
				Engine.CloneGameObject(c.gameObject, map);
				return map[c];
			}
			var copy = original.CloneAsset();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// Copy of a plain asset (Material, Texture ...) for Instantiate.
		internal virtual Object CloneAsset()
		{
			var copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			copy._id = ++_nextId;
			return copy;
		}
	}
}
