// Stand-in for BBGamelib's CCAnimation and CCAnimate (cocos2d v2): frames with a delay each, shown in turn on a CCSprite.
using System.Collections.Generic;

namespace BBGamelib
{
	public class CCAnimation
	{
		readonly List<CCSpriteFrame> _frames;
		readonly float _delayPerUnit;

		public CCAnimation(List<CCSpriteFrame> frames, float delayPerUnit)
		{
			_frames = frames != null ? new List<CCSpriteFrame>(frames) : new List<CCSpriteFrame>();
			_delayPerUnit = delayPerUnit;
		}

		internal List<CCSpriteFrame> frames { get { return _frames; } }

		/// <summary>
		/// Every frame counts as one delay unit here, unlike cocos2d, where each animation frame
		/// carries its own delayUnits and the duration is their total times delayPerUnit.
		/// </summary>
		internal float duration { get { return _frames.Count * _delayPerUnit; } }
	}

	public class CCAnimate : CCActionInterval
	{
		readonly CCAnimation _animation;
		int _shownFrame;

		public CCAnimate(CCAnimation animation)
			: base(animation.duration)
		{
			_animation = animation;
		}

		public override CCAction copy()
		{
			return new CCAnimate(_animation);
		}

		public override void startWithTarget(CCNode target)
		{
			base.startWithTarget(target);
			_shownFrame = -1;
		}

		public override void update(float t)
		{
			List<CCSpriteFrame> frames = _animation.frames;
			int count = frames.Count;
			if (count == 0)
				return;
			int index = (int)(t * count);
			if (index >= count)
				index = count - 1;
			if (index < 0)
				index = 0;
			if (index != _shownFrame)
			{
				_shownFrame = index;
				CCSprite sprite = _target as CCSprite;
				if (sprite != null && frames[index] != null)
					sprite.displayedFrame = frames[index];
			}
		}
	}
}
