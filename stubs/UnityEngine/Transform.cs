// Stand-in for UnityEngine's Transform and RectTransform (no engine here): hierarchy, local/world position, rotation, scale, LookAt; UI anchors and offsets.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = Vector3.one;
		internal Vector3? _eulerHint; // Unity gives back the euler angles that were set

		internal Transform() { }

		public int childCount { get { return _children.Count; } }

		public Transform GetChild(int index) { return _children[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, _parent)) return;
			for (var t = p; !(t is null); t = t._parent)
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("Cannot make " + name + " a child of itself or of its own child.");
					return;
				}
			bool was = gameObject.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			_parent?._children.Remove(this);
			_parent = p;
			p?._children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = p is null ? Vector3.one : p.lossyScale;
				_localScale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
			}
			bool now = gameObject.activeInHierarchy;
			if (was != now) Engine.ActiveChanged(gameObject, now);
		}

		static float div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }

		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 lossyScale
		{
			get { return _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 position
		{
			get { return _parent is null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; _eulerHint = null; }
		}

		public Quaternion rotation
		{
			get { return _parent is null ? _localRotation : _parent.rotation * _localRotation; }
			set { localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 localEulerAngles
		{
			get { return _eulerHint ?? _localRotation.eulerAngles; }
			set { _localRotation = Quaternion.Euler(value); _eulerHint = value; }
		}

		/// <summary>
		/// Points are scaled by lossyScale one axis at a time, and position is built the same way
		/// through each parent. Under a rotated parent with non-uniform scale, the result can
		/// therefore differ from Unity, which applies the full localToWorldMatrix, including skew.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var local = Quaternion.Inverse(rotation) * (p - position);
			var s = lossyScale;
			return new Vector3(div(local.x, s.x), div(local.y, s.y), div(local.z, s.z));
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var forward = worldPosition - position;
			if (forward.sqrMagnitude < 1e-10f) return;
			rotation = Quaternion.LookRotation(forward, worldUp);
		}

		internal static Transform Match(Transform t, string[] parts, int i, bool activeOnly)
		{
			if (activeOnly && !t.gameObject._activeSelf) return null;
			if (t.gameObject.name != parts[i]) return null;
			if (i == parts.Length - 1) return t;
			foreach (var child in t._children)
			{
				var found = Match(child, parts, i + 1, activeOnly);
				if (!(found is null)) return found;
			}
			return null;
		}

		public IEnumerator GetEnumerator() { return new List<Transform>(_children).GetEnumerator(); }
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

		internal RectTransform() { }

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				var offset = value - offsetMin;
				sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				var offset = value - offsetMax;
				sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, pivot);
			}
		}
	}
}
