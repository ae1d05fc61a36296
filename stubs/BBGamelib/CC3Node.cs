// Stand-in for BBGamelib's 3D nodes CC3Node, CC3Prefab, CC3Particle and the CC3MoveTo action: a node with a z and a resource-made GameObject.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BBGamelib
{
	public class CC3Node : CCNode
	{
		protected float _positionZ;
		protected float _rotationZ;

		public CC3Node()
			: base()
		{
		}

		// position (pixels) and its z
		public Vector3 position3D
		{
			get { return new Vector3(_position.x, _position.y, _positionZ); }
			set
			{
				position = new Vector2(value.x, value.y);
				_positionZ = value.z;
			}
		}

		// degrees about the z axis (counter-clockwise, as Unity)
		public float rotationZ
		{
			get { return _rotationZ; }
			set { _rotationZ = value; }
		}

		internal override float localZ()
		{
			return _positionZ / ccUtils.kPixelsPerUnit;
		}

		public override void updateTransform()
		{
			base.updateTransform();
			Transform t = transform;
			if (t != null && _rotationZ != 0)
			{
				Vector3 e = t.localEulerAngles;
				t.localEulerAngles = new Vector3(e.x, e.y, e.z + _rotationZ);
			}
		}
	}

	// A prefab from Resources. There are no prefabs here: prefabObj is a GameObject named after the prefab, and when a
	// MonoBehaviour class of that name exists (Prefabs/PMono -> PMono), it carries that component.
	public class CC3Prefab : CC3Node
	{
		static readonly Dictionary<string, Type> s_behaviourTypes = new Dictionary<string, Type>();

		public readonly GameObject prefabObj;

		// The Resources path it was made from (stand-in extra, for the Player's show).
		public string imageName;

		public CC3Prefab(string resourcePath)
			: base()
		{
			imageName = resourcePath;
			string name = resourcePath ?? "prefab";
			int slash = name.LastIndexOf('/');
			if (slash >= 0)
				name = name.Substring(slash + 1);
			prefabObj = new GameObject(name);
			Transform t = transform;
			if (t != null)
				prefabObj.transform.SetParent(t, false);
			Type type = behaviourType(name);
			if (type != null)
				prefabObj.AddComponent(type);
		}

		static Type behaviourType(string name)
		{
			Type found;
			if (s_behaviourTypes.TryGetValue(name, out found))
				return found;
			foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = asm.GetTypes();
				}
				catch (System.Reflection.ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && t.Name == name && !t.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(t))
					{
						found = t;
						break;
					}
				}
				if (found != null)
					break;
			}
			s_behaviourTypes[name] = found;
			return found;
		}
	}

	// A particle effect from Resources, without particles. As a one-shot effect it plays for kPlaceholderDuration seconds
	// of game time; with isAutoDestory (the default) it then removes itself, as it does when stopped.
	public class CC3Particle : CC3Node
	{
		const float kPlaceholderDuration = 1f;

		bool _isPlaying;
		float _playedTime;
		bool _isTicking;

		public bool isAutoDestory = true;

		// The Resources path it was made from (stand-in extra, for the Player's show).
		public string imageName;

		public CC3Particle(string resourcePath)
			: base()
		{
			imageName = resourcePath;
			nameInHierarchy = resourcePath;
		}

		public void play()
		{
			_isPlaying = true;
			_playedTime = 0;
			startTicking();
		}

		public void stop()
		{
			_isPlaying = false;
			if (isAutoDestory)
				startTicking();
		}

		void startTicking()
		{
			if (!_isTicking)
			{
				_isTicking = true;
				schedule(tickPlaying);
			}
		}

		void tickPlaying(float dt)
		{
			if (_isPlaying)
			{
				_playedTime += dt;
				if (_playedTime >= kPlaceholderDuration)
					_isPlaying = false;
			}
			if (!_isPlaying)
			{
				_isTicking = false;
				unschedule(tickPlaying);
				if (isAutoDestory)
					removeFromParentAndCleanup(true);
			}
		}

		public override void cleanup()
		{
			_isTicking = false;
			base.cleanup();
		}
	}

	// Moves a CC3Node in 3D (other nodes in 2D) to a position.
	public class CC3MoveTo : CCActionInterval
	{
		readonly Vector3 _endPosition;
		Vector3 _startPosition;
		Vector3 _delta;

		public CC3MoveTo(float duration, Vector3 position)
			: base(duration)
		{
			_endPosition = position;
		}

		public override CCAction copy()
		{
			return new CC3MoveTo(_duration, _endPosition);
		}

		public override void startWithTarget(CCNode target)
		{
			base.startWithTarget(target);
			CC3Node n3 = target as CC3Node;
			_startPosition = n3 != null ? n3.position3D : new Vector3(target.position.x, target.position.y, 0);
			_delta = _endPosition - _startPosition;
		}

		public override void update(float t)
		{
			Vector3 p = _startPosition + _delta * t;
			CC3Node n3 = _target as CC3Node;
			if (n3 != null)
				n3.position3D = p;
			else
				_target.position = new Vector2(p.x, p.y);
		}
	}
}
