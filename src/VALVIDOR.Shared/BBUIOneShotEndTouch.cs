/*
 * A touch node that stops listening after its first end event. The static factories hide the base
 * ones of the same names. Called inside this class, they resolve to this class's AddTouchToNode,
 * so each one attaches a one-shot instance. The end-event factories also take the dispatcher
 * priority as a required argument.
 */
using System;
using UnityEngine;

using BBGamelib;
namespace VALVIDOR.Shared
{
public class BBUIOneShotEndTouch : BBUITouch
{

    public BBUIOneShotEndTouch()
        : base()
    {}

    public static new BBUITouch AddTouchToNode(CCNode node)
    {
        BBUIOneShotEndTouch tnode = new BBUIOneShotEndTouch();
        // Placed at the parent's anchor point, with bounds shifted back by the same amount, so the
        // touch rectangle covers the parent's whole content area in local space.
        tnode.position = node.anchorPointInPixels;

        // The largest z-order puts the touch node after every other child of the parent.
        node.addChild(tnode, Int32.MaxValue);

        Rect rect = new Rect();
        rect.position = -node.anchorPointInPixels;
        rect.size = node.contentSize;
        tnode.touchBounds = rect;
        // A parent with zero size gets automatic bounds, which grow to at least 80x80 around the
        // anchor.
        tnode.isAutoFixTouch = (rect.size == Vector2.zero);
        return tnode;
    }


    public static new BBUITouch AddTouchBeganToNode(CCNode node, BBUITouchEvent.Callback pack = null)
    {
        if (pack == null) {
            // A null callback is replaced with an empty one, so the began event always holds a
            // callable delegate.
            pack = EmptyTouch;
        }
        BBUITouchEvent te = new BBUITouchEvent(pack);
        BBUITouch touch = AddTouchToNode(node);
        touch.beganTouch = te;

        return touch;
    }

    public static new BBUITouch AddTouchBeganToNode<T>(CCNode node, BBUITouchEventWithParam<T>.Callback pack, T obj){
        BBUITouchEventWithParam<T> te = new BBUITouchEventWithParam<T>(pack, obj);
        BBUITouch touch = AddTouchToNode(node);
        touch.beganTouch = te;
        return touch;
    }

    public static new BBUITouch AddTouchEndToNode(CCNode node, BBUITouchEvent.Callback pack, int priority)
    {
        BBUITouchEvent te = new BBUITouchEvent(pack);
        BBUITouch touch = AddTouchToNode(node);
        touch.endTouch = te;
        // Setting the priority after attaching re-registers the delegate if touch is enabled.
        touch.touchPriority = priority;
        return touch;
    }

    public static new BBUITouch AddTouchEndToNode<T>(CCNode node, BBUITouchEventWithParam<T>.Callback pack, T obj, int priority){
        BBUITouchEventWithParam<T> te = new BBUITouchEventWithParam<T>(pack, obj);
        BBUITouch touch = AddTouchToNode(node);
        touch.endTouch = te;
        touch.touchPriority = priority;
        return touch;
    }

    protected override void endCall()
    {
        base.endCall();
        // Runs after the end callback. Disabling removes the delegate from the dispatcher while
        // the node is running, so later taps are ignored.
        isTouchEnabled = false;
    }

    static void EmptyTouch()
    {}
}

}
