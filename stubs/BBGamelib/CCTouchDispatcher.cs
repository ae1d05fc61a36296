// Stand-in for BBGamelib's CCTouchDispatcher, CCTouchOneByOneDelegate, UITouch and NSEvent (cocos2d v2 targeted touch delegates over Unity's Input).
using System.Collections.Generic;
using UnityEngine;

namespace BBGamelib
{
	public interface CCTouchOneByOneDelegate
	{
		bool ccTouchBegan(UITouch touch);
		void ccTouchMoved(UITouch touch);
		void ccTouchEnded(UITouch touch);
		void ccTouchCancelled(UITouch touch);
	}

	// One finger, the same object from Began to Ended; location in window pixels (origin bottom-left).
	public class UITouch
	{
		public Vector2 location;
		internal readonly int fingerId;

		internal UITouch(int fingerId, Vector2 location)
		{
			this.fingerId = fingerId;
			this.location = location;
		}
	}

	public class NSEvent
	{
		public Vector2 mouseLocation;
	}

	public class CCTouchDispatcher
	{
		class Handler
		{
			public CCTouchOneByOneDelegate del;
			public int priority;
			public bool swallows;
			public bool removed;
			public readonly HashSet<UITouch> claimedTouches = new HashSet<UITouch>();
		}

		enum Phase { Moved, Ended, Cancelled }

		readonly List<Handler> _handlers = new List<Handler>();
		// adds and removes asked for while touches are dispatched, applied in order afterwards
		readonly List<KeyValuePair<object, Handler>> _pending = new List<KeyValuePair<object, Handler>>();
		bool _locked;
		readonly Dictionary<int, UITouch> _touches = new Dictionary<int, UITouch>();

		// Lower priority numbers are asked first; a delegate added later comes before those of the same priority (cocos2d).
		public void addTargetedDelegate(CCTouchOneByOneDelegate del, int priority, bool swallowsTouches)
		{
			if (del == null)
				return;
			Handler h = new Handler();
			h.del = del;
			h.priority = priority;
			h.swallows = swallowsTouches;
			if (_locked)
				_pending.Add(new KeyValuePair<object, Handler>(del, h));
			else
				forceAdd(h);
		}

		public void removeDelegate(object del)
		{
			if (del == null)
				return;
			if (_locked)
			{
				foreach (Handler h in _handlers)
					if (ReferenceEquals(h.del, del))
						h.removed = true;
				_pending.Add(new KeyValuePair<object, Handler>(del, null));
			}
			else
			{
				forceRemove(del);
			}
		}

		internal void removeAllDelegates()
		{
			foreach (Handler h in _handlers.ToArray())
				removeDelegate(h.del);
		}

		void forceAdd(Handler h)
		{
			// Adding a delegate twice here replaces the first registration, whereas cocos2d
			// asserts that a delegate is added only once.
			forceRemove(h.del);
			int i = 0;
			foreach (Handler other in _handlers)
				if (other.priority < h.priority)
					i++;
			_handlers.Insert(i, h);
		}

		void forceRemove(object del)
		{
			_handlers.RemoveAll(h => ReferenceEquals(h.del, del));
		}

		void applyPending()
		{
			while (_pending.Count > 0)
			{
				KeyValuePair<object, Handler> op = _pending[0];
				_pending.RemoveAt(0);
				if (op.Value != null)
					forceAdd(op.Value);
				else
					forceRemove(op.Key);
			}
		}

		// A touch begins: the delegates are asked in order; one that claims it keeps it, and a swallowing one ends the asking.
		internal void touchBegan(UITouch touch)
		{
			_locked = true;
			try
			{
				foreach (Handler h in _handlers.ToArray())
				{
					if (h.removed)
						continue;
					if (h.del.ccTouchBegan(touch))
					{
						h.claimedTouches.Add(touch);
						if (h.swallows)
							break;
					}
				}
			}
			finally
			{
				_locked = false;
				applyPending();
			}
		}

		internal void touchMoved(UITouch touch) { dispatchClaimed(touch, Phase.Moved); }

		internal void touchEnded(UITouch touch) { dispatchClaimed(touch, Phase.Ended); }

		internal void touchCancelled(UITouch touch) { dispatchClaimed(touch, Phase.Cancelled); }

		// Moves, ends and cancels go to the delegates that claimed the touch at its beginning.
		void dispatchClaimed(UITouch touch, Phase phase)
		{
			_locked = true;
			try
			{
				foreach (Handler h in _handlers.ToArray())
				{
					if (h.removed || !h.claimedTouches.Contains(touch))
						continue;
					if (phase == Phase.Moved)
					{
						h.del.ccTouchMoved(touch);
					}
					else
					{
						h.claimedTouches.Remove(touch);
						if (phase == Phase.Ended)
							h.del.ccTouchEnded(touch);
						else
							h.del.ccTouchCancelled(touch);
					}
					if (h.swallows)
						break;
				}
			}
			finally
			{
				_locked = false;
				applyPending();
			}
		}

		// The touch of that finger; a finger id not seen at Began, while one touch only is down, is taken as that touch
		// (an injected Began and Ended may come with different ids).
		bool trackedTouch(int fingerId, out UITouch touch)
		{
			if (_touches.TryGetValue(fingerId, out touch))
				return true;
			if (_touches.Count == 1)
			{
				foreach (UITouch only in _touches.Values)
					touch = only;
				return true;
			}
			return false;
		}

		// The touches of this frame from UnityEngine.Input, in their order; positions scaled from screen to window pixels.
		internal void dispatchInput(float screenToWindow)
		{
			int n = Input.touchCount;
			for (int i = 0; i < n; i++)
			{
				Touch t = Input.GetTouch(i);
				Vector2 location = new Vector2(t.position.x * screenToWindow, t.position.y * screenToWindow);
				UITouch touch;
				switch (t.phase)
				{
					case TouchPhase.Began:
						if (_touches.TryGetValue(t.fingerId, out touch))
						{
							// the finger began again without ending: the old touch is cancelled
							_touches.Remove(t.fingerId);
							touchCancelled(touch);
						}
						touch = new UITouch(t.fingerId, location);
						_touches[t.fingerId] = touch;
						touchBegan(touch);
						break;
					case TouchPhase.Moved:
						if (trackedTouch(t.fingerId, out touch))
						{
							touch.location = location;
							touchMoved(touch);
						}
						break;
					case TouchPhase.Ended:
						if (trackedTouch(t.fingerId, out touch))
						{
							touch.location = location;
							_touches.Remove(touch.fingerId);
							touchEnded(touch);
						}
						break;
					case TouchPhase.Canceled:
						if (trackedTouch(t.fingerId, out touch))
						{
							touch.location = location;
							_touches.Remove(touch.fingerId);
							touchCancelled(touch);
						}
						break;
				}
			}
		}
	}
}
