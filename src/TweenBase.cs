/*
 * Base for iTween-driven tweens on a GameObject. The public Play overloads funnel into the
 * protected Play(reverse, ease, time), which raises OnReady and records the direction; subclasses
 * override it to start the actual tween. OnCompleteCallback raises OnComplete, then OnReverse when
 * reversed, then the stored Callback.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class TweenBase : MonoBehaviour
{
    public bool PlayOnAwake = false;
    protected bool Reverse = false;
    public GameObject Target;
    public float Delay;
    public float TimeValue;
    public iTween.EaseType Ease;
    public iTween.LoopType Loop;
    public UnityEvent OnReady;
    public UnityEvent OnComplete;
    public UnityEvent OnReverse;

    protected UnityAction Callback;

    protected TweenBase()
    {
    }

    public virtual void Play(bool reverse, UnityAction callback)
    {
        // Callback is kept across later Play(bool) calls, so it runs on each completion until it
        // is replaced.
        Callback = callback;
        Play(reverse, Ease, TimeValue);
    }

    public virtual void Play(bool reverse = false)
    {
        Play(reverse, Ease, TimeValue);
    }

    protected virtual void Play(bool reverse, iTween.EaseType tp, float time)
    {
        OnReady.Invoke();
        Reverse = reverse;
    }

    public virtual void Stop()
    {
        iTween.Stop(gameObject);
    }

    public virtual void ResetTween()
    {
    }

    protected virtual void OnUpdateTween(params object[] args)
    {
    }

    public virtual void OnCompleteCallback()
    {
        OnComplete.Invoke();

        if (Reverse)
        {
            OnReverse.Invoke();
        }

        if (Callback != null)
        {
            Callback();
        }
    }
}
