/*
 * Two touch event types behind one interface. One calls a parameterless callback. The other stores
 * an argument when it is built and passes it on each call. Both do nothing when the callback is
 * null.
 */
using UnityEngine;

using BBGamelib;
namespace VALVIDOR.Shared
{
public class BBUITouchEvent : BBUITouchEventI
{
    public delegate void Callback();
    Callback _call;
    public BBUITouchEvent(Callback callback)
    {
        _call = callback;
    }

    public void call()
    {
        if (_call != null) {
            _call();
        }
    }
}

public class BBUITouchEventWithParam<T> : BBUITouchEventI
{
    public delegate void Callback(T obj);
    Callback _call;
    T _obj;
    /// <summary>
    /// The argument is fixed here, so every call passes the same value.
    /// </summary>
    public BBUITouchEventWithParam(Callback callback, T obj)
    {
        _call = callback;
        _obj = obj;
    }

    public void call()
    {
        if (_call != null) {
            _call(_obj);
        }
    }
}
}
