/*
 * A touch-target node that registers with the director's touch dispatcher while it is on stage and
 * enabled. It follows one touch at a time, moving from waiting to trackingTouch and back. It fires
 * began, end and cancel events, and it treats dragging outside its bounds as a cancel.
 * Registration follows onEnter, onExit and isTouchEnabled, and changing the priority re-registers.
 * Static factories attach a child touch node sized to a parent's bounds.
 */
using System;
using UnityEngine;
using BBGamelib;
namespace VALVIDOR.Shared
{
public class BBUITouchBase : CCNodeRGBA, CCTouchOneByOneDelegate
{
    /// <summary>
    /// Either waiting or trackingTouch; a new touch is accepted only while waiting.
    /// </summary>
    kBBUITouchState _state;
    bool _touchEnabled;
    BBUITouchEventI _beganTouch;
    BBUITouchEventI _endTouch;
    BBUITouchEventI _cancelTouch;
    int _touchPriority;
    bool _isAutoFixTouch;
    Rect _touchBounds;
    /// <summary>
    /// The one touch being followed; while it is set, other touches are refused in ccTouchBegan.
    /// </summary>
    UITouch _touch;
    
    public BBUITouchBase()
        : base()
    {}

    override protected void init()
    {
        base.init();
        isAutoFixTouch = false;
        state = kBBUITouchState.waiting;
        anchorPoint = new Vector2(0.5f, 0.5f);
        _touchBounds = new Rect(0, 0, 0, 0);
        _touchEnabled = true;
    }

    override public void onEnter()
    {
        base.onEnter();

        // Registers only when enabled, while onExit always removes the delegate. Enabling later
        // while off stage is picked up on the next onEnter.
        if (_touchEnabled) {
            registerWithTouchDispatcher();
        }
    }

    override public void onExit()
    {
        CCDirector.sharedDirector.touchDispatcher.removeDelegate(this);
        base.onExit();
    }

    public Rect touchBounds
    {
        get { return _touchBounds; }
        set { _touchBounds = value; }
    }

    public kBBUITouchState state
    {
        get { return _state; }
        set { _state = value;}
    }

    public virtual BBUITouchEventI beganTouch
    {
        get { return _beganTouch; }
        set { _beganTouch = value; }
    }

    public virtual BBUITouchEventI endTouch
    {
        get { return _endTouch; }
        set { _endTouch = value; }
    }

    public BBUITouchEventI cancelTouch
    {
        set { _cancelTouch = value; }
    }

    public bool isTouchEnabled
    {
        get { return _touchEnabled; }
        set {
            if (_touchEnabled != value) {
                _touchEnabled = value;
                // Changes the dispatcher only while the node is running; off stage, the flag alone
                // changes.
                if (_isRunning) {
                    if (value) {
                        registerWithTouchDispatcher();
                    }else {
                        CCDirector.sharedDirector.touchDispatcher.removeDelegate(this);
                        // Drops any touch in progress, so the end event will not fire for it.
                        state = kBBUITouchState.waiting;
                    }
                }
            }
        }
    }

    public virtual int touchPriority
    {
        get { return _touchPriority; }
        set {
            if (_touchPriority != value) {
                _touchPriority = value;
                if (_touchEnabled) {
                    // Off then on re-registers the delegate, so the dispatcher uses the new
                    // priority.
                    isTouchEnabled = false;
                    isTouchEnabled = true;
                }
            }
        }
    }

    public bool isAutoFixTouch
    {
        get { return _isAutoFixTouch; }
        set { _isAutoFixTouch = value;}
    }

    virtual protected bool touchBegan(Vector2 local)
    {
        if (visible == false || _touchEnabled == false) {
            return false;
        }

        if (state != kBBUITouchState.waiting) {
            return false;
        }

        if (isTouchEnabled == false) {
            return false;
        }

        // Any hidden ancestor rejects the touch, even if this node is visible.
        CCNode node = parent;
        while (node != null) {
            if (node.visible == false) {
                return false;
            }
            node = node.parent;
        }

        if (containsTouchLocation(local) == false) {
            return false;
        }

        // State is set before the callback, so a began handler sees the node as tracking.
        state = kBBUITouchState.trackingTouch;

        beganCall();

        return true;
    }

    virtual protected void touchMoved(Vector2 local)
    {
        // While tracking, leaving the bounds calls the cancel event directly and returns to
        // waiting. Releasing afterwards then fires no end event.
        if (containsTouchLocation(local) || state == kBBUITouchState.waiting) {
            return;
        }

		if (_cancelTouch != null) {
			_cancelTouch.call();
		}
        state = kBBUITouchState.waiting;
    }

    virtual protected void touchEnd(Vector2 local)
    {
		// A touch released on a hidden node is dropped without calling the end event.
		if (!visible) {
			state = kBBUITouchState.waiting;
			return;
		}

        if (state == kBBUITouchState.waiting) {
            return;
        }

        // The end event fires even if the finger is outside the bounds, provided the touch never
        // dragged out.
        endCall();

        state = kBBUITouchState.waiting;
    }

    virtual protected void touchCancel(Vector2 local)
    {
		if (!visible) {
			state = kBBUITouchState.waiting;
			return;
		}

        state = kBBUITouchState.waiting;

        cancelCall();
    }

    override public Vector2 convertTouchToNodeSpace(UITouch touch)
    {
        return convertToNodeSpace(touch.location);
    }

    virtual public bool ccTouchBegan(UITouch touch)
    {
        // Only the first touch is taken; a second finger is refused while one is followed.
        if (_touch == null) {
            _touch = touch;
        } else {
            return false;
        }
        Vector2 local = convertTouchToNodeSpace(touch);

        bool ret = touchBegan(local);
        // A rejected touch is forgotten, so the next touch can try. Returning true claims the
        // touch, and the node registers as swallowing.
        if (!ret) {
            _touch = null;
        }
        return ret;
    }

    virtual public void ccTouchMoved(UITouch touch)
    {
        if (_touch != touch) {
            return;
        }
        Vector2 local = convertTouchToNodeSpace(touch);
        touchMoved(local);
    }

    virtual public void ccTouchEnded(UITouch touch)
    {
        if (_touch != touch) {
            return;
        }

        _touch = null;
        Vector2 local = convertTouchToNodeSpace(touch);
        touchEnd(local);
    }

    virtual public void ccTouchCancelled(UITouch touch)
    {
        // touchCancel runs for any cancelled touch it receives, resetting the state and calling
        // the cancel event.
        if (_touch == touch) {
            _touch = null;
        }
        Vector2 local = convertTouchToNodeSpace(touch);
        touchCancel(local);
    }


    protected bool containsTouchLocation(Vector2 local)
    {
        Rect r = _touchBounds;
        // Automatic bounds grow each side to at least 80 and scale the origin by the same factor.
        // Example: zero bounds become 80x80 at (-40,-40), centred on the node. Bounds at (-20,-10)
        // of size 40x20 become 80x80 at (-40,-40).
        if (_isAutoFixTouch) {
            Vector2 size = r.size;
            size.x = Mathf.Max(80, size.x);
            size.y = Mathf.Max(80, size.y);

            Vector2 pos = r.position;
            if (FloatUtils.EQ(r.size.x, 0)) {
                pos.x = -size.x / 2;
            } else {
                float scaleX = size.x / r.size.x;
                pos.x *= scaleX;
            }
            if (FloatUtils.EQ(r.size.y, 0)) {
                pos.y = -size.y / 2;
            } else {
                float scaleY = size.y / r.size.y;
                pos.y *= scaleY;
            }

            r.size = size;
            r.position = pos;
        }

        return containsTouchLocation(local, r);
    }


    bool containsTouchLocation(Vector2 local, Rect r)
    {
        return r.Contains(local);
    }

    void registerWithTouchDispatcher()
    {
        // The true argument makes the dispatcher swallow a touch this node claims.
        CCDirector.sharedDirector.touchDispatcher.addTargetedDelegate(this, _touchPriority, true);
    }

    virtual protected void beganCall()
    {
        if (_beganTouch != null) {
            _beganTouch.call();
        } 
    }

    virtual protected void endCall()
    {
        if (_endTouch != null) {
            _endTouch.call();
        }
    }

    virtual protected void cancelCall()
    {
        if (_cancelTouch != null) {
            _cancelTouch.call();
        }
    }

    override public Vector2 contentSize{
        set { 
            base.contentSize = value;
        }
    }

    /// <summary>
    /// Attaches a plain BBUITouch with the same layout as the one-shot variant: a top-z child at
    /// the parent's anchor, with bounds covering the parent. Automatic bounds apply when the parent
    /// has zero size.
    /// </summary>
    public static BBUITouch AddTouchToNode(CCNode node)
    {
        BBUITouch tnode = new BBUITouch();
        tnode.position = node.anchorPointInPixels;

        node.addChild(tnode, Int32.MaxValue);

        Rect rect = new Rect();
        rect.position = -node.anchorPointInPixels;
        rect.size = node.contentSize;
        tnode.touchBounds = rect;
        tnode.isAutoFixTouch = (rect.size == Vector2.zero);
        return tnode;
    }
    
    public static BBUITouch AddTouchBeganToNode(CCNode node, BBUITouchEvent.Callback pack = null)
    {
        if (pack == null) {
            pack = EmptyTouch;
        }
        BBUITouchEvent te = new BBUITouchEvent(pack);
        BBUITouch touch = AddTouchToNode(node);
        touch.beganTouch = te;

        return touch;
    }

    public static BBUITouch AddTouchBeganToNode<T>(CCNode node, BBUITouchEventWithParam<T>.Callback pack, T obj){
        BBUITouchEventWithParam<T> te = new BBUITouchEventWithParam<T>(pack, obj);
        BBUITouch touch = AddTouchToNode(node);
        touch.beganTouch = te;
        return touch;
    }
    
    /// <summary>
    /// Without a callback, the end event is an empty one, so the node still claims and swallows
    /// taps.
    /// </summary>
    public static BBUITouch AddTouchEndToNode(CCNode node, BBUITouchEvent.Callback pack = null)
    {
        if (pack == null) {
            pack = EmptyTouch;
        }
        BBUITouchEvent te = new BBUITouchEvent(pack);
        BBUITouch touch = AddTouchToNode(node);
        touch.endTouch = te;
        
        return touch;
    }

    public static BBUITouch AddTouchEndToNode<T>(CCNode node, BBUITouchEventWithParam<T>.Callback pack, T obj){
        BBUITouchEventWithParam<T> te = new BBUITouchEventWithParam<T>(pack, obj);
        BBUITouch touch = AddTouchToNode(node);
        touch.endTouch = te;
        return touch;
    }
    
    static void EmptyTouch()
    {
    }
}

/// <summary>
/// The concrete touch node the base factories create.
/// </summary>
public class BBUITouch : BBUITouchBase
{
    public BBUITouch():base()
    {}
}

}
