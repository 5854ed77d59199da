/*
 * Animates a RectTransform's anchoredPosition between From and To with iTween.ValueTo, writing
 * each interpolated Vector2 in OnUpdateTween. OnEnable takes Rect from this GameObject when it is
 * unset, and plays forward if PlayOnAwake is set. Direction and callback live in its own _reverse
 * and _callback fields, which its completion handler reads.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class TweenMove2D : TweenBase
{
    private bool _reverse = false;
    public Vector2 From;
    public Vector2 To;
    public RectTransform Rect;

    private UnityAction _callback;

    public TweenMove2D()
    {
    }

    private void OnEnable()
    {
        if (Rect == null)
        {
            Rect = GetComponent<RectTransform>();
        }

        if (PlayOnAwake)
        {
            Play(false);
        }
    }

    public virtual void Play(iTween.EaseType easy, bool reverse = false)
    {
        Play(reverse, easy, TimeValue);
    }

    public virtual void Play(iTween.EaseType easy, bool reverse, float time)
    {
        Play(reverse, easy, time);
    }

    public override void Play(bool reverse, UnityAction callback)
    {
        // Stored in _callback rather than the base Callback, which this class does not read.
        _callback = callback;
        Play(reverse, Ease, TimeValue);
    }

    public override void Play(bool reverse = false)
    {
        Play(reverse, Ease, TimeValue);
    }


    protected override void Play(bool reverse, iTween.EaseType tp, float time)
    {
        // Reverse swaps the endpoints: with From (0,0) and To (100,0), a reverse play runs from
        // (100,0) to (0,0).
        Vector2 vf = reverse ? To : From;
        Vector2 vt = reverse ? From : To;

        OnReady.Invoke();
        _reverse = reverse;
        // The "oncomplete" string names OnCompleteCallback as the message iTween sends to this
        // GameObject when the tween ends.
        iTween.ValueTo(gameObject, iTween.Hash("from", vf, "to", vt, "time", time, "delay", Delay,
            "easetype", tp, "looptype", Loop, "oncomplete", "OnCompleteCallback", "onupdate", new iCallback(OnUpdateTween)));
    }

    public override void ResetTween()
    {
        Rect.anchoredPosition = From;
    }

    protected override void OnUpdateTween(params object[] args)
    {
        Rect.anchoredPosition = (Vector2)args[0];
    }

    public override void OnCompleteCallback()
    {
        // Raises OnReverse or OnComplete, but not both as the base handler does.
        if (_reverse)
        {
            OnReverse.Invoke();
        }
        else if (OnComplete != null)
        {
            OnComplete.Invoke();
        }

        if (_callback != null)
        {
            _callback();
        }
    }

    public void SelfDestroy()
    {
        Destroy(gameObject);
    }
}
