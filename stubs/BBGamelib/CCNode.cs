// Stand-in for BBGamelib's CCNode (cocos2d v2 node kept on a Unity GameObject): geometry, children, enter/exit, schedules and actions; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using BBGamelib.scheduler;

namespace BBGamelib
{
	public class CCNode
	{
		protected Vector2 _position;
		protected Vector2 _anchorPoint;
		protected Vector2 _anchorPointInPixels;
		protected Vector2 _contentSize;
		protected float _scaleX;
		protected float _scaleY;
		protected float _rotation;
		protected bool _visible;
		protected int _zOrder;
		protected bool _isRunning;
		protected bool _ignoreAnchorPointForPosition;

		CCNode _parent;
		readonly List<CCNode> _children = new List<CCNode>();
		int _orderOfArrival;
		static int s_globalOrderOfArrival;
		CCFactoryGear _gear;

		public CCNode()
		{
			init();
		}

		// Default state, then a GameObject (a gear of the factory) for the node.
		protected virtual void init()
		{
			_position = Vector2.zero;
			_anchorPoint = Vector2.zero;
			_anchorPointInPixels = Vector2.zero;
			_contentSize = Vector2.zero;
			_scaleX = _scaleY = 1;
			_rotation = 0;
			_visible = true;
			_zOrder = 0;
			_isRunning = false;
			_ignoreAnchorPointForPosition = false;
			initWithGear(CCFactory.Instance.takeGear(gearCategory));
		}

		internal virtual string gearCategory { get { return CCFactory.kNodeCategory; } }

		protected virtual void initWithGear(CCFactoryGear gear)
		{
			_gear = gear;
			if (gear != null && gear.gameObject != null)
				gear.gameObject.name = GetType().Name;
		}

		// Gives the GameObject back to the factory (it is destroyed); the node has no gameObject/transform afterwards.
		protected virtual void recycleGear()
		{
			if (_gear != null)
			{
				CCFactory.Instance.recycleGear(gearCategory, _gear);
				_gear = null;
			}
		}

		public CCFactoryGear gear { get { return _gear; } }

		public GameObject gameObject { get { return _gear != null ? _gear.gameObject : null; } }

		public Transform transform
		{
			get
			{
				GameObject go = gameObject;
				return go != null ? go.transform : null;
			}
		}

		public string nameInHierarchy
		{
			get
			{
				GameObject go = gameObject;
				return go != null ? go.name : null;
			}
			set
			{
				GameObject go = gameObject;
				if (go != null)
					go.name = value;
			}
		}

		#region geometry
		public virtual Vector2 position
		{
			get { return _position; }
			set { _position = value; }
		}

		public float positionX
		{
			get { return _position.x; }
			set { position = new Vector2(value, _position.y); }
		}

		public float positionY
		{
			get { return _position.y; }
			set { position = new Vector2(_position.x, value); }
		}

		public virtual Vector2 anchorPoint
		{
			get { return _anchorPoint; }
			set
			{
				_anchorPoint = value;
				_anchorPointInPixels = new Vector2(_contentSize.x * _anchorPoint.x, _contentSize.y * _anchorPoint.y);
			}
		}

		public Vector2 anchorPointInPixels { get { return _anchorPointInPixels; } }

		public virtual Vector2 contentSize
		{
			get { return _contentSize; }
			set
			{
				_contentSize = value;
				_anchorPointInPixels = new Vector2(_contentSize.x * _anchorPoint.x, _contentSize.y * _anchorPoint.y);
			}
		}

		// As cocos2d, reading scale gives scaleX (both are the same unless set apart).
		public virtual float scale
		{
			get { return _scaleX; }
			set { _scaleX = _scaleY = value; }
		}

		public virtual float scaleX
		{
			get { return _scaleX; }
			set { _scaleX = value; }
		}

		public virtual float scaleY
		{
			get { return _scaleY; }
			set { _scaleY = value; }
		}

		// degrees, clockwise (cocos2d)
		public virtual float rotation
		{
			get { return _rotation; }
			set { _rotation = value; }
		}

		public virtual bool visible
		{
			get { return _visible; }
			set
			{
				_visible = value;
				GameObject go = gameObject;
				if (go != null)
					go.SetActive(value);
			}
		}
		#endregion

		#region hierarchy
		public int zOrder
		{
			get { return _zOrder; }
			set
			{
				if (_parent != null)
					_parent.reorderChild(this, value);
				else
					_zOrder = value;
			}
		}

		public CCNode parent { get { return _parent; } }

		// The children sorted by zOrder, then by the order they were added (the live list: do not change it).
		public List<CCNode> children { get { return _children; } }

		public bool isRunning { get { return _isRunning; } }

		public void addChild(CCNode child)
		{
			NSUtils.Assert(child != null, "Argument must be non-nil");
			addChild(child, child._zOrder);
		}

		public void addChild(CCNode child, int z)
		{
			NSUtils.Assert(child != null, "Argument must be non-nil");
			NSUtils.Assert(child._parent == null, "child already added. It can't be added again");
			NSUtils.Assert(child != this, "a node can't be its own child");
			insertChild(child, z);
			child._parent = this;
			Transform ct = child.transform, pt = transform;
			if (ct != null && pt != null)
				ct.SetParent(pt, false);
			// Only onEnter is sent here; this stub has no onEnterTransitionDidFinish, which
			// cocos2d v2 sends to the child right after onEnter.
			if (_isRunning)
				child.onEnter();
		}

		void insertChild(CCNode child, int z)
		{
			child._zOrder = z;
			child._orderOfArrival = ++s_globalOrderOfArrival;
			// The child goes straight into its sorted place, after every sibling with a lower or
			// equal zOrder; cocos2d v2 appends it and sorts only on the next visit, so its
			// children can be out of order until then.
			int i = 0;
			while (i < _children.Count && _children[i]._zOrder <= z)
				i++;
			_children.Insert(i, child);
		}

		void reorderChild(CCNode child, int z)
		{
			int i = _children.IndexOf(child);
			if (i < 0)
			{
				child._zOrder = z;
				return;
			}
			_children.RemoveAt(i);
			insertChild(child, z);
		}

		public void removeChild(CCNode child)
		{
			removeChild(child, true);
		}

		public void removeChild(CCNode child, bool cleanup)
		{
			if (child == null || !_children.Contains(child))
				return;
			detachChild(child, cleanup);
		}

		// cocos2d v2: removeFromParent removes with cleanup.
		public void removeFromParent()
		{
			removeFromParentAndCleanup(true);
		}

		public void removeFromParentAndCleanup(bool cleanup)
		{
			if (_parent != null)
				_parent.removeChild(this, cleanup);
		}

		public void removeAllChildrenAndCleanup(bool cleanup)
		{
			foreach (CCNode child in _children.ToArray())
			{
				if (child._parent == this)
					detachChild(child, cleanup);
			}
		}

		void detachChild(CCNode child, bool doCleanup)
		{
			// Only onExit is sent; cocos2d v2 first sends onExitTransitionDidStart, which this
			// stub lacks.
			if (_isRunning)
				child.onExit();
			if (doCleanup)
				child.cleanup();
			child._parent = null;
			_children.Remove(child);
			Transform ct = child.transform;
			if (ct != null)
				ct.SetParent(null, false);
		}

		public virtual void onEnter()
		{
			foreach (CCNode child in _children.ToArray())
			{
				if (child._parent == this)
					child.onEnter();
			}
			resumeSchedulerAndActions();
			_isRunning = true;
		}

		public virtual void onExit()
		{
			pauseSchedulerAndActions();
			_isRunning = false;
			foreach (CCNode child in _children.ToArray())
			{
				if (child._parent == this)
					child.onExit();
			}
		}

		// Stops the actions and schedules of this node and its children, and gives their GameObjects back (destroyed).
		public virtual void cleanup()
		{
			stopAllActions();
			unscheduleAllSelectors();
			foreach (CCNode child in _children.ToArray())
				child.cleanup();
			if (_gear != null)
				recycleGear();
		}

		public void setUnityLayerRecursively(string layerName)
		{
			int layer = LayerMask.NameToLayer(layerName);
			if (layer < 0)
				return;
			setLayer(transform, layer);
		}

		static void setLayer(Transform t, int layer)
		{
			if (t == null)
				return;
			t.gameObject.layer = layer;
			for (int i = 0; i < t.childCount; i++)
				setLayer(t.GetChild(i), layer);
		}
		#endregion

		#region schedules and actions
		public void schedule(TICK_IMP selector)
		{
			schedule(selector, 0, CCScheduler.kCCRepeatForever, 0);
		}

		// As cocos2d: the selector runs repeat + 1 times (uint.MaxValue - 1: for ever), the first after delay;
		// a node that is not running keeps its timers paused until onEnter.
		public void schedule(TICK_IMP selector, float interval, uint repeat, float delay)
		{
			NSUtils.Assert(selector != null, "Argument must be non-nil");
			NSUtils.Assert(interval >= 0, "Argument must be positive");
			CCDirector.sharedDirector.scheduler.schedule(selector, this, interval, repeat, !_isRunning, delay);
		}

		public void unschedule(TICK_IMP selector)
		{
			if (selector == null)
				return;
			CCDirector.sharedDirector.scheduler.unschedule(selector, this);
		}

		public virtual void update(float dt)
		{
		}

		public void unscheduleUpdate()
		{
			// With no scheduleUpdate here, this only removes a timer set up by schedule(update),
			// matched through an equal delegate built from the same method and node; in cocos2d v2
			// it removes the entry that scheduleUpdate added to the per-frame update list.
			CCDirector.sharedDirector.scheduler.unschedule(update, this);
		}

		public void unscheduleAllSelectors()
		{
			CCDirector.sharedDirector.scheduler.unscheduleAllForTarget(this);
		}

		public void pauseSchedulerAndActions()
		{
			CCDirector d = CCDirector.sharedDirector;
			d.scheduler.pauseTarget(this);
			d.actionManager.pauseTarget(this);
		}

		public void resumeSchedulerAndActions()
		{
			CCDirector d = CCDirector.sharedDirector;
			d.scheduler.resumeTarget(this);
			d.actionManager.resumeTarget(this);
		}

		public CCAction runAction(CCAction action)
		{
			NSUtils.Assert(action != null, "Argument must be non-nil");
			CCDirector.sharedDirector.actionManager.addAction(action, this, !_isRunning);
			return action;
		}

		public void stopAllActions()
		{
			CCDirector.sharedDirector.actionManager.removeAllActionsFromTarget(this);
		}

		public void stopActionByTag(int tag)
		{
			NSUtils.Assert(tag != CCAction.kCCActionTagInvalid, "Invalid tag");
			CCDirector.sharedDirector.actionManager.removeActionByTag(tag, this);
		}
		#endregion

		#region transforms
		internal struct AffineTransform
		{
			public float a, b, c, d, tx, ty;

			public AffineTransform(float a, float b, float c, float d, float tx, float ty)
			{
				this.a = a; this.b = b; this.c = c; this.d = d; this.tx = tx; this.ty = ty;
			}

			public Vector2 apply(Vector2 p)
			{
				return new Vector2(a * p.x + c * p.y + tx, b * p.x + d * p.y + ty);
			}

			// this first, then t2
			public AffineTransform concat(AffineTransform t2)
			{
				return new AffineTransform(
					a * t2.a + b * t2.c, a * t2.b + b * t2.d,
					c * t2.a + d * t2.c, c * t2.b + d * t2.d,
					tx * t2.a + ty * t2.c + t2.tx, tx * t2.b + ty * t2.d + t2.ty);
			}

			public AffineTransform invert()
			{
				float det = 1 / (a * d - b * c);
				return new AffineTransform(det * d, -det * b, -det * c, det * a,
					det * (c * ty - d * tx), det * (b * tx - a * ty));
			}
		}

		// cocos2d v2's nodeToParentTransform (no skew)
		internal AffineTransform nodeToParentTransform()
		{
			float x = _position.x, y = _position.y;
			if (_ignoreAnchorPointForPosition)
			{
				x += _anchorPointInPixels.x;
				y += _anchorPointInPixels.y;
			}
			float c = 1, s = 0;
			if (_rotation != 0)
			{
				double radians = -_rotation * Math.PI / 180;
				c = (float)Math.Cos(radians);
				s = (float)Math.Sin(radians);
			}
			if (_anchorPointInPixels.x != 0 || _anchorPointInPixels.y != 0)
			{
				x += c * -_anchorPointInPixels.x * _scaleX + -s * -_anchorPointInPixels.y * _scaleY;
				y += s * -_anchorPointInPixels.x * _scaleX + c * -_anchorPointInPixels.y * _scaleY;
			}
			return new AffineTransform(c * _scaleX, s * _scaleX, -s * _scaleY, c * _scaleY, x, y);
		}

		internal AffineTransform nodeToWorldTransform()
		{
			AffineTransform t = nodeToParentTransform();
			for (CCNode p = _parent; p != null; p = p._parent)
				t = t.concat(p.nodeToParentTransform());
			return t;
		}

		// window pixels -> this node's space
		public Vector2 convertToNodeSpace(Vector2 worldPoint)
		{
			return nodeToWorldTransform().invert().apply(worldPoint);
		}

		// this node's space -> window pixels
		public Vector2 convertToWorldSpace(Vector2 nodePoint)
		{
			return nodeToWorldTransform().apply(nodePoint);
		}

		public virtual Vector2 convertTouchToNodeSpace(UITouch touch)
		{
			return convertToNodeSpace(touch.location);
		}
		#endregion

		#region frame
		// One frame of the director: the node and its visible children update their GameObject transforms and "draw"
		// (children with a negative zOrder before their parent, as cocos2d).
		internal void visit()
		{
			if (!_visible)
				return;
			CCNode[] list = _children.ToArray();
			int i = 0;
			for (; i < list.Length && list[i]._zOrder < 0; i++)
				if (list[i]._parent == this)
					list[i].visit();
			updateTransform();
			draw();
			for (; i < list.Length; i++)
				if (list[i]._parent == this)
					list[i].visit();
		}

		// Puts the GameObject at the node's anchor point, in Unity units in the parent's GameObject.
		public virtual void updateTransform()
		{
			Transform t = transform;
			if (t == null)
				return;
			Vector2 anchorInParent = _ignoreAnchorPointForPosition ? _position + _anchorPointInPixels : _position;
			if (_parent != null)
				anchorInParent -= _parent._anchorPointInPixels;
			Vector2 units = ccUtils.PixelsToUnits(anchorInParent);
			t.localPosition = new Vector3(units.x, units.y, localZ());
			t.localScale = new Vector3(_scaleX, _scaleY, 1);
			Vector3 euler = t.localEulerAngles;
			t.localEulerAngles = new Vector3(euler.x, euler.y, -_rotation);
		}

		internal virtual float localZ()
		{
			Transform t = transform;
			return t != null ? t.localPosition.z : 0;
		}

		// Nothing is drawn here; subclasses (labels) keep their own bookkeeping.
		protected virtual void draw()
		{
		}
		#endregion
	}
}
