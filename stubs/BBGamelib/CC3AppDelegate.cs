// Stand-in for BBGamelib's NSAppDelegate, CC3AppDelegate, UIWindow and CCGLView: the MonoBehaviour that starts the app and runs the director each frame.
using UnityEngine;

namespace BBGamelib
{
	public class NSAppDelegate : MonoBehaviour
	{
		public static NSAppDelegate AppDelegate;
	}

	// The window: its height is the design resolution, its width follows the screen's aspect.
	public class UIWindow
	{
		Rect _bounds;

		public CCDirector rootViewController;

		public UIWindow()
		{
			_bounds = new Rect(0, 0, Screen.width, Screen.height);
		}

		public Rect bounds { get { return _bounds; } }

		public void setResolutionHeight(int height)
		{
			float w = Screen.height > 0 ? (float)Screen.width * height / Screen.height : height;
			_bounds = new Rect(0, 0, w, height);
		}
	}

	public class CCGLView
	{
		Rect _frame;

		public CCGLView()
		{
			_frame = new Rect(0, 0, Screen.width, Screen.height);
		}

		public Rect frame { get { return _frame; } }

		public void setFrame(Rect frame)
		{
			_frame = frame;
		}
	}

	// Awake: becomes NSAppDelegate.AppDelegate, makes the factory, window and view, and registers the gear types
	// (applicationRunOnceOnBuilding, which Unity runs when the scene is built); Start: applicationDidFinishLaunching;
	// Update: one frame of the director.
	public class CC3AppDelegate : NSAppDelegate
	{
		protected CCFactory _factory;
		protected CCDirector _director;
		protected CCGLView _view;
		protected UIWindow _window;

		protected virtual void Awake()
		{
			AppDelegate = this;
			_factory = CCFactory.Instance;
			_window = new UIWindow();
			_view = new CCGLView();
			_view.setFrame(_window.bounds);
			applicationRunOnceOnBuilding();
		}

		protected virtual void Start()
		{
			applicationDidFinishLaunching();
		}

		protected virtual void Update()
		{
			CCDirector.sharedDirector.mainLoop(Time.deltaTime);
		}

		public virtual void applicationRunOnceOnBuilding()
		{
		}

		public virtual void applicationDidFinishLaunching()
		{
		}
	}
}
