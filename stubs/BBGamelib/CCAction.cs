// Stand-in for BBGamelib's CCAction, CCActionFiniteTime, CCActionInterval and CCActionInstant (cocos2d v2 action base classes).
using System;

namespace BBGamelib
{
	public abstract class CCAction
	{
		public const int kCCActionTagInvalid = -1;

		protected CCNode _target;
		int _tag = kCCActionTagInvalid;

		public int tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		public virtual bool isDone { get { return true; } }

		public virtual void startWithTarget(CCNode target)
		{
			_target = target;
		}

		public virtual void stop()
		{
			_target = null;
		}

		// dt: seconds since the last frame
		public virtual void step(float dt) { }

		// t: 0 .. 1
		public virtual void update(float t) { }

		// A new action with the same parameters, not started (cocos2d's copy).
		public abstract CCAction copy();
	}

	public abstract class CCActionFiniteTime : CCAction
	{
		protected float _duration;

		public float duration
		{
			get { return _duration; }
			set { _duration = value; }
		}
	}

	public abstract class CCActionInterval : CCActionFiniteTime
	{
		internal const float FLT_EPSILON = 1.192092896e-07f;

		protected float _elapsed;
		protected bool _firstTick;

		protected CCActionInterval(float d)
		{
			// as cocos2d: prevents a division by 0
			_duration = d == 0 ? FLT_EPSILON : d;
			_elapsed = 0;
			_firstTick = true;
		}

		public float elapsed { get { return _elapsed; } }

		public override bool isDone { get { return _elapsed >= _duration; } }

		public override void startWithTarget(CCNode target)
		{
			base.startWithTarget(target);
			_elapsed = 0;
			_firstTick = true;
		}

		// As cocos2d v2, the first step after the start counts no time.
		public override void step(float dt)
		{
			if (_firstTick)
			{
				_firstTick = false;
				_elapsed = 0;
			}
			else
			{
				_elapsed += dt;
			}
			update(Math.Max(0, Math.Min(1, _elapsed / Math.Max(_duration, FLT_EPSILON))));
		}
	}

	public abstract class CCActionInstant : CCActionFiniteTime
	{
		protected CCActionInstant()
		{
			_duration = 0;
		}

		public override bool isDone { get { return true; } }

		public override void step(float dt)
		{
			update(1);
		}
	}
}
