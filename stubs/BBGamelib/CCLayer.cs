// Stand-in for BBGamelib's CCLayer and kCCTouchesMode (cocos2d v2 CCLayer): a full-window node that takes touches through the touch dispatcher.
using UnityEngine;

namespace BBGamelib
{
	public enum kCCTouchesMode
	{
		kCCTouchesAllAtOnce,
		kCCTouchesOneByOne,
	}

	public class CCLayer : CCNode, CCTouchOneByOneDelegate
	{
		bool _isTouchEnabled;
		kCCTouchesMode _touchMode = kCCTouchesMode.kCCTouchesAllAtOnce;
		int _touchPriority;
		bool _isMouseEnabled;
		int _mousePriority;

		public CCLayer()
			: base()
		{
		}

		protected override void init()
		{
			base.init();
			_ignoreAnchorPointForPosition = true;
			anchorPoint = new Vector2(0.5f, 0.5f);
			contentSize = CCDirector.sharedDirector.winSize;
		}

		// While the layer is running and touch is enabled, it is a swallowing targeted delegate of the dispatcher with
		// touchPriority. (There are no all-at-once delegates here: in kCCTouchesAllAtOnce the layer is asked the same way.)
		public bool isTouchEnabled
		{
			get { return _isTouchEnabled; }
			set
			{
				if (_isTouchEnabled == value)
					return;
				_isTouchEnabled = value;
				if (_isRunning)
				{
					if (value)
						registerWithTouchDispatcher();
					else
						CCDirector.sharedDirector.touchDispatcher.removeDelegate(this);
				}
			}
		}

		public kCCTouchesMode touchMode
		{
			get { return _touchMode; }
			set
			{
				if (_touchMode == value)
					return;
				_touchMode = value;
				reregister();
			}
		}

		public int touchPriority
		{
			get { return _touchPriority; }
			set
			{
				if (_touchPriority == value)
					return;
				_touchPriority = value;
				reregister();
			}
		}

		// Mouse events are not dispatched here (the touches from UnityEngine.Input are); the settings are kept.
		public bool isMouseEnabled
		{
			get { return _isMouseEnabled; }
			set { _isMouseEnabled = value; }
		}

		public int mousePriority
		{
			get { return _mousePriority; }
			set { _mousePriority = value; }
		}

		void reregister()
		{
			if (_isTouchEnabled)
			{
				isTouchEnabled = false;
				isTouchEnabled = true;
			}
		}

		void registerWithTouchDispatcher()
		{
			CCDirector.sharedDirector.touchDispatcher.addTargetedDelegate(this, _touchPriority, true);
		}

		public override void onEnter()
		{
			if (_isTouchEnabled)
				registerWithTouchDispatcher();
			base.onEnter();
		}

		public override void onExit()
		{
			if (_isTouchEnabled)
				CCDirector.sharedDirector.touchDispatcher.removeDelegate(this);
			base.onExit();
		}

		public virtual bool ccTouchBegan(UITouch touch) { return false; }

		public virtual void ccTouchMoved(UITouch touch) { }

		public virtual void ccTouchEnded(UITouch touch) { }

		public virtual void ccTouchCancelled(UITouch touch) { }

		public virtual bool ccMouseDown(NSEvent theEvent) { return false; }

		public virtual bool ccMouseUp(NSEvent theEvent) { return false; }
	}
}
