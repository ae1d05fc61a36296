// Stand-in for BBGamelib's interval actions (cocos2d v2): CCSequence, CCSpawn, CCRepeat, CCRepeatForever, CCMoveTo/By, CCJumpTo, CCScaleTo, CCRotateBy, CCFadeIn/To, CCDelayTime.
using System;
using UnityEngine;

namespace BBGamelib
{
	public class CCSequence : CCActionInterval
	{
		readonly CCActionFiniteTime[] _actions = new CCActionFiniteTime[2];
		float _split;
		int _last;

		public CCSequence(CCActionFiniteTime one, CCActionFiniteTime two)
			: base(one.duration + two.duration)
		{
			_actions[0] = one;
			_actions[1] = two;
		}

		// As cocos2d's actions:, a single action is returned as it is; more are chained two by two.
		public static CCActionFiniteTime Actions(params CCActionFiniteTime[] actions)
		{
			return ActionWithArray(actions);
		}

		public static CCActionFiniteTime ActionWithOneTwo(CCActionFiniteTime one, CCActionFiniteTime two)
		{
			return new CCSequence(one, two);
		}

		public static CCActionFiniteTime ActionWithArray(CCActionFiniteTime[] actions)
		{
			NSUtils.Assert(actions != null && actions.Length > 0, "CCSequence: no actions");
			CCActionFiniteTime prev = actions[0];
			for (int i = 1; i < actions.Length; i++)
				prev = new CCSequence(prev, actions[i]);
			return prev;
		}

		public override CCAction copy()
		{
			return new CCSequence((CCActionFiniteTime)_actions[0].copy(), (CCActionFiniteTime)_actions[1].copy());
		}

		public override void startWithTarget(CCNode target)
		{
			base.startWithTarget(target);
			_split = _actions[0].duration / Math.Max(_duration, FLT_EPSILON);
			_last = -1;
		}

		public override void stop()
		{
			if (_last != -1)
				_actions[_last].stop();
			base.stop();
		}

		public override void update(float t)
		{
			int found;
			float new_t;
			if (t < _split)
			{
				found = 0;
				new_t = _split != 0 ? t / _split : 1;
			}
			else
			{
				found = 1;
				new_t = _split == 1 ? 1 : (t - _split) / (1 - _split);
			}

			if (found == 1)
			{
				if (_last == -1)
				{
					// the first action was skipped: run it at once
					_actions[0].startWithTarget(_target);
					_actions[0].update(1);
					_actions[0].stop();
				}
				else if (_last == 0)
				{
					// switching to the second action: finish the first
					_actions[0].update(1);
					_actions[0].stop();
				}
			}
			else if (found == 0 && _last == 1)
			{
				_actions[1].update(0);
				_actions[1].stop();
			}

			// the last action found is done
			if (found == _last && _actions[found].isDone)
				return;

			if (found != _last)
				_actions[found].startWithTarget(_target);
			_actions[found].update(new_t);
			_last = found;
		}
	}

	public class CCSpawn : CCActionInterval
	{
		readonly CCActionFiniteTime _one;
		readonly CCActionFiniteTime _two;
		readonly CCActionFiniteTime _origOne;
		readonly CCActionFiniteTime _origTwo;

		public CCSpawn(CCActionFiniteTime one, CCActionFiniteTime two)
			: base(Math.Max(one.duration, two.duration))
		{
			_origOne = _one = one;
			_origTwo = _two = two;
			float d1 = one.duration, d2 = two.duration;
			// the shorter one is padded with a delay, so both end together
			if (d1 > d2)
				_two = new CCSequence(two, new CCDelayTime(d1 - d2));
			else if (d1 < d2)
				_one = new CCSequence(one, new CCDelayTime(d2 - d1));
		}

		public static CCActionFiniteTime Actions(params CCActionFiniteTime[] actions)
		{
			NSUtils.Assert(actions != null && actions.Length > 0, "CCSpawn: no actions");
			CCActionFiniteTime prev = actions[0];
			for (int i = 1; i < actions.Length; i++)
				prev = new CCSpawn(prev, actions[i]);
			return prev;
		}

		public override CCAction copy()
		{
			return new CCSpawn((CCActionFiniteTime)_origOne.copy(), (CCActionFiniteTime)_origTwo.copy());
		}

		public override void startWithTarget(CCNode target)
		{
			base.startWithTarget(target);
			_one.startWithTarget(target);
			_two.startWithTarget(target);
		}

		public override void stop()
		{
			_one.stop();
			_two.stop();
			base.stop();
		}

		public override void update(float t)
		{
			_one.update(t);
			_two.update(t);
		}
	}

	public class CCRepeat : CCActionInterval
	{
		readonly CCActionFiniteTime _innerAction;
		readonly int _times;
		int _total;
		float _nextDt;

		public CCRepeat(CCActionFiniteTime action, int times)
			: base(action.duration * times)
		{
			_innerAction = action;
			_times = Math.Max(0, times);
		}

		public override CCAction copy()
		{
			return new CCRepeat((CCActionFiniteTime)_innerAction.copy(), _times);
		}

		// the part of the whole (0..1) that one repeat takes
		float part { get { return _innerAction.duration / Math.Max(_duration, FLT_EPSILON); } }

		public override void startWithTarget(CCNode target)
		{
			_total = 0;
			_nextDt = part;
			base.startWithTarget(target);
			_innerAction.startWithTarget(target);
		}

		public override void stop()
		{
			_innerAction.stop();
			base.stop();
		}

		// Every repeat whose end is reached is finished (update(1), stop) and the next one started, so a long frame
		// still runs each repeat's end; then the current repeat is set to its own time.
		public override void update(float t)
		{
			float p = part;
			while (_total < _times && (t >= 1 || t >= _nextDt))
			{
				_innerAction.update(1);
				_innerAction.stop();
				_total++;
				if (_total < _times)
				{
					_innerAction.startWithTarget(_target);
					_nextDt += p;
				}
			}
			if (_total < _times && p > 0)
			{
				float local = (t - (_nextDt - p)) / p;
				_innerAction.update(Math.Max(0, Math.Min(1, local)));
			}
		}

		public override bool isDone { get { return _total >= _times; } }
	}

	public class CCRepeatForever : CCActionInterval
	{
		readonly CCActionInterval _innerAction;

		public CCRepeatForever(CCActionInterval action)
			: base(0)
		{
			_innerAction = action;
		}

		public override CCAction copy()
		{
			return new CCRepeatForever((CCActionInterval)_innerAction.copy());
		}

		public override void startWithTarget(CCNode target)
		{
			base.startWithTarget(target);
			_innerAction.startWithTarget(target);
		}

		public override void step(float dt)
		{
			_innerAction.step(dt);
			if (_innerAction.isDone)
			{
				float diff = _innerAction.elapsed - _innerAction.duration;
				_innerAction.startWithTarget(_target);
				// to prevent jerk: the first step counts no time, the second the time left over
				_innerAction.step(0);
				_innerAction.step(diff);
			}
		}

		public override bool isDone { get { return false; } }
	}

	public class CCMoveTo : CCActionInterval
	{
		protected Vector2 _endPosition;
		protected Vector2 _startPosition;
		protected Vector2 _positionDelta;

		public CCMoveTo(float duration, Vector2 position)
			: base(duration)
		{
			_endPosition = position;
		}

		public override CCAction copy()
		{
			return new CCMoveTo(_duration, _endPosition);
		}

		public override void startWithTarget(CCNode target)
		{
			base.startWithTarget(target);
			_startPosition = target.position;
			_positionDelta = _endPosition - _startPosition;
		}

		public override void update(float t)
		{
			_target.position = _startPosition + _positionDelta * t;
		}
	}

	public class CCMoveBy : CCMoveTo
	{
		public CCMoveBy(float duration, Vector2 deltaPosition)
			: base(duration, Vector2.zero)
		{
			_positionDelta = deltaPosition;
		}

		public override CCAction copy()
		{
			return new CCMoveBy(_duration, _positionDelta);
		}

		public override void startWithTarget(CCNode target)
		{
			Vector2 delta = _positionDelta;
			base.startWithTarget(target);
			_positionDelta = delta;
		}
	}

	public class CCJumpTo : CCActionInterval
	{
		readonly Vector2 _endPosition;
		Vector2 _startPosition;
		Vector2 _delta;
		readonly float _height;
		readonly int _jumps;

		public CCJumpTo(float duration, Vector2 position, float height, int jumps)
			: base(duration)
		{
			_endPosition = position;
			_height = height;
			_jumps = jumps;
		}

		public override CCAction copy()
		{
			return new CCJumpTo(_duration, _endPosition, _height, _jumps);
		}

		public override void startWithTarget(CCNode target)
		{
			base.startWithTarget(target);
			_startPosition = target.position;
			_delta = _endPosition - _startPosition;
		}

		public override void update(float t)
		{
			// a parabola for each jump, on the straight line from start to end
			float frac = (t * _jumps) % 1.0f;
			float y = _height * 4 * frac * (1 - frac);
			y += _delta.y * t;
			float x = _delta.x * t;
			_target.position = _startPosition + new Vector2(x, y);
		}
	}

	public class CCScaleTo : CCActionInterval
	{
		readonly float _endScaleX;
		readonly float _endScaleY;
		float _startScaleX;
		float _startScaleY;
		float _deltaX;
		float _deltaY;

		public CCScaleTo(float duration, float scale)
			: this(duration, scale, scale)
		{
		}

		public CCScaleTo(float duration, float scaleX, float scaleY)
			: base(duration)
		{
			_endScaleX = scaleX;
			_endScaleY = scaleY;
		}

		public override CCAction copy()
		{
			return new CCScaleTo(_duration, _endScaleX, _endScaleY);
		}

		public override void startWithTarget(CCNode target)
		{
			base.startWithTarget(target);
			_startScaleX = target.scaleX;
			_startScaleY = target.scaleY;
			_deltaX = _endScaleX - _startScaleX;
			_deltaY = _endScaleY - _startScaleY;
		}

		public override void update(float t)
		{
			_target.scaleX = _startScaleX + _deltaX * t;
			_target.scaleY = _startScaleY + _deltaY * t;
		}
	}

	public class CCRotateBy : CCActionInterval
	{
		readonly float _angle;
		float _startAngle;

		public CCRotateBy(float duration, float deltaAngle)
			: base(duration)
		{
			_angle = deltaAngle;
		}

		public override CCAction copy()
		{
			return new CCRotateBy(_duration, _angle);
		}

		public override void startWithTarget(CCNode target)
		{
			base.startWithTarget(target);
			_startAngle = target.rotation;
		}

		public override void update(float t)
		{
			_target.rotation = _startAngle + _angle * t;
		}
	}

	// Fades a CCNodeRGBA (other nodes have no opacity and are left as they are).
	public class CCFadeIn : CCActionInterval
	{
		public CCFadeIn(float duration)
			: base(duration)
		{
		}

		public override CCAction copy()
		{
			return new CCFadeIn(_duration);
		}

		public override void update(float t)
		{
			CCNodeRGBA rgba = _target as CCNodeRGBA;
			if (rgba != null)
				rgba.opacity = (byte)(255 * t);
		}
	}

	public class CCFadeTo : CCActionInterval
	{
		readonly byte _toOpacity;
		byte _fromOpacity;

		public CCFadeTo(float duration, byte opacity)
			: base(duration)
		{
			_toOpacity = opacity;
		}

		public override CCAction copy()
		{
			return new CCFadeTo(_duration, _toOpacity);
		}

		public override void startWithTarget(CCNode target)
		{
			base.startWithTarget(target);
			CCNodeRGBA rgba = target as CCNodeRGBA;
			_fromOpacity = rgba != null ? rgba.opacity : (byte)255;
		}

		public override void update(float t)
		{
			CCNodeRGBA rgba = _target as CCNodeRGBA;
			if (rgba != null)
				rgba.opacity = (byte)(_fromOpacity + (_toOpacity - _fromOpacity) * t);
		}
	}

	public class CCDelayTime : CCActionInterval
	{
		public CCDelayTime(float duration)
			: base(duration)
		{
		}

		public override CCAction copy()
		{
			return new CCDelayTime(_duration);
		}
	}
}
