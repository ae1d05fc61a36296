// Stand-in for BBGamelib's CCDirector (cocos2d v2 director): running scene, window size, pause/resume, the touch dispatcher and the frame's main loop.
using UnityEngine;

namespace BBGamelib
{
	public class CCDirector
	{
		static CCDirector _sharedDirector;

		public static CCDirector sharedDirector
		{
			get
			{
				if (_sharedDirector == null)
					_sharedDirector = new CCDirector();
				return _sharedDirector;
			}
		}

		// Ends the running scene (onExit, cleanup) and drops the shared director; the next sharedDirector is a new one.
		public static void Reset()
		{
			CCDirector d = _sharedDirector;
			if (d == null)
				return;
			CCScene scene = d._runningScene;
			d._runningScene = null;
			if (scene != null)
			{
				if (scene.isRunning)
					scene.onExit();
				scene.cleanup();
			}
			d._touchDispatcher.removeAllDelegates();
			if (_sharedDirector == d)
				_sharedDirector = null;
		}

		readonly CCScheduler _scheduler = new CCScheduler();
		readonly CCActionManager _actionManager = new CCActionManager();
		readonly CCTouchDispatcher _touchDispatcher = new CCTouchDispatcher();
		CCScene _runningScene;
		bool _isPaused;
		CCGLView _view;
		Vector2 _winSize;

		public bool displayStats;
		public bool displayError;
		public MonoBehaviour displayLink;
		public float animationInterval = 1.0f / 60;
		public int startGlobolRendererSortingOrder;
		// the sorting order the next drawn node takes; set back to startGlobolRendererSortingOrder each frame
		public int globolRendererSortingOrder;

		CCDirector()
		{
			resetWinSize();
		}

		internal CCScheduler scheduler { get { return _scheduler; } }

		internal CCActionManager actionManager { get { return _actionManager; } }

		public CCTouchDispatcher touchDispatcher { get { return _touchDispatcher; } }

		public CCGLView view
		{
			get { return _view; }
			set
			{
				_view = value;
				resetWinSize();
			}
		}

		// Window size in pixels: the view's frame (the window's bounds), or the screen before there is a view.
		public Vector2 winSize { get { return _winSize; } }

		public void resetWinSize()
		{
			if (_view != null)
				_winSize = new Vector2(_view.frame.width, _view.frame.height);
			else
				_winSize = new Vector2(Screen.width, Screen.height);
		}

		public CCScene runningScene { get { return _runningScene; } }

		// Replaces the running scene: the old one gets onExit and cleanup (its nodes stop and lose their GameObjects),
		// the new one onEnter.
		public void presentScene(CCScene scene)
		{
			if (scene == _runningScene)
				return;
			CCScene old = _runningScene;
			if (old != null)
			{
				if (old.isRunning)
					old.onExit();
				old.cleanup();
			}
			_runningScene = scene;
			if (scene != null && !scene.isRunning)
				scene.onEnter();
		}

		// Stops the scheduler ticks and the actions (touches are still dispatched).
		public void pause()
		{
			_isPaused = true;
		}

		public void resume()
		{
			_isPaused = false;
		}

		// One frame: the touches from Input, then (unless paused) actions and timers by dt, then the scene's transforms.
		internal void mainLoop(float dt)
		{
			float screenH = Screen.height;
			_touchDispatcher.dispatchInput(screenH > 0 ? _winSize.y / screenH : 1);
			if (!_isPaused)
				_scheduler.update(dt);
			if (_runningScene != null)
			{
				globolRendererSortingOrder = startGlobolRendererSortingOrder;
				_runningScene.visit();
			}
		}
	}
}
