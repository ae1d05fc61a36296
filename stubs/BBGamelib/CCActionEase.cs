// Stand-in for BBGamelib's ease actions (cocos2d v2 CCActionEase): CCEaseSineIn, CCEaseElasticOut, CCEaseBounceOut.
using System;

namespace BBGamelib
{
	public abstract class CCActionEase : CCActionInterval
	{
		protected readonly CCActionInterval _inner;

		protected CCActionEase(CCActionInterval action)
			: base(action.duration)
		{
			_inner = action;
		}

		public override void startWithTarget(CCNode target)
		{
			base.startWithTarget(target);
			_inner.startWithTarget(target);
		}

		public override void stop()
		{
			_inner.stop();
			base.stop();
		}

		public override void update(float t)
		{
			_inner.update(ease(t));
		}

		protected abstract float ease(float t);
	}

	public class CCEaseSineIn : CCActionEase
	{
		public CCEaseSineIn(CCActionInterval action)
			: base(action)
		{
		}

		public override CCAction copy()
		{
			return new CCEaseSineIn((CCActionInterval)_inner.copy());
		}

		protected override float ease(float t)
		{
			return -1 * (float)Math.Cos(t * Math.PI / 2) + 1;
		}
	}

	public class CCEaseElasticOut : CCActionEase
	{
		readonly float _period;

		public CCEaseElasticOut(CCActionInterval action)
			: this(action, 0.3f)
		{
		}

		public CCEaseElasticOut(CCActionInterval action, float period)
			: base(action)
		{
			_period = period;
		}

		public override CCAction copy()
		{
			return new CCEaseElasticOut((CCActionInterval)_inner.copy(), _period);
		}

		protected override float ease(float t)
		{
			if (t == 0 || t == 1)
				return t;
			float s = _period / 4;
			return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - s) * Math.PI * 2 / _period) + 1);
		}
	}

	public class CCEaseBounceOut : CCActionEase
	{
		public CCEaseBounceOut(CCActionInterval action)
			: base(action)
		{
		}

		public override CCAction copy()
		{
			return new CCEaseBounceOut((CCActionInterval)_inner.copy());
		}

		protected override float ease(float t)
		{
			if (t < 1 / 2.75f)
				return 7.5625f * t * t;
			if (t < 2 / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
