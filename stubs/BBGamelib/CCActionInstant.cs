// Stand-in for BBGamelib's instant actions (cocos2d v2): CCCallBlock, CCCallBlockO<T>, CCRemove.
using System;

namespace BBGamelib
{
	public class CCCallBlock : CCActionInstant
	{
		readonly Action _block;

		public CCCallBlock(Action block)
		{
			_block = block;
		}

		public override CCAction copy()
		{
			return new CCCallBlock(_block);
		}

		public override void update(float t)
		{
			if (_block != null)
				_block();
		}
	}

	// Calls block(obj). A method taking a base type of T may be passed (Action<in T> is contravariant).
	public class CCCallBlockO<T> : CCActionInstant
	{
		readonly Action<T> _block;
		readonly T _object;

		public CCCallBlockO(Action<T> block, T obj)
		{
			_block = block;
			_object = obj;
		}

		public override CCAction copy()
		{
			return new CCCallBlockO<T>(_block, _object);
		}

		public override void update(float t)
		{
			if (_block != null)
				_block(_object);
		}
	}

	// Removes its target from the parent, with cleanup.
	public class CCRemove : CCActionInstant
	{
		public CCRemove()
		{
		}

		public override CCAction copy()
		{
			return new CCRemove();
		}

		public override void update(float t)
		{
			if (_target != null)
				_target.removeFromParentAndCleanup(true);
		}
	}
}
