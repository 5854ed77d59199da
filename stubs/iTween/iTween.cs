// Stand-in for iTween (the project's copy, whose onupdate takes a delegate): ValueTo runs a Vector2 tween over frames on a component
// added to the target, calls its onupdate delegate with the value each frame and sends oncomplete by name at the end; Stop ends them.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
        easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
        easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

    public enum LoopType
    {
        none, loop, pingPong
    }

    private Vector2 _from;
    private Vector2 _to;
    private float _time;
    private float _delay;
    private EaseType _ease;
    private LoopType _loop;
    private Delegate _onUpdate;
    private string _onComplete;
    private float _elapsed;
    private bool _reverse;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable(args.Length / 2);
        // An odd count drops the last value here; real iTween logs an error and returns null.
        for (var i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    /// <summary>
    /// Keys read: from, to (Vector2), time (default 1), delay, easetype (default easeOutExpo), looptype, onupdate (a delegate
    /// taking params object[]; it gets the value as args[0]), oncomplete (a method name sent to the target).
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween._from = (Vector2)args["from"];
        tween._to = (Vector2)args["to"];
        tween._time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween._delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        // This must be an EaseType here, and looptype a LoopType; real iTween also accepts their
        // names as strings, which fail these casts.
        tween._ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
        tween._loop = args.ContainsKey("looptype") ? (LoopType)args["looptype"] : LoopType.none;
        // A missing onupdate is allowed here; real iTween's ValueTo logs an error and starts
        // nothing without onupdate, from or to.
        tween._onUpdate = args["onupdate"] as Delegate;
        tween._onComplete = args["oncomplete"] as string;
    }

    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            tween.enabled = false;
            Destroy(tween);
        }
    }

    private void Update()
    {
        if (_delay > 0f)
        {
            _delay -= Time.deltaTime;
            return;
        }
        _elapsed += Time.deltaTime;
        var t = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
        var k = Ease(_ease, _reverse ? 1f - t : t);
        if (_onUpdate != null)
        {
            _onUpdate.DynamicInvoke(new object[] { new object[] { _from + (_to - _from) * k } });
        }
        if (t < 1f) return;
        _elapsed = 0f;
        // Only a tween that does not loop sends oncomplete here; real iTween sends it at the end
        // of every pass.
        switch (_loop)
        {
            case LoopType.loop:
                break;
            case LoopType.pingPong:
                _reverse = !_reverse;
                break;
            default:
                enabled = false;
                Destroy(this);
                Complete();
                break;
        }
    }

    private void Complete()
    {
        // oncompletetarget and oncompleteparams are ignored here; real iTween uses them for the
        // receiver and the argument.
        if (string.IsNullOrEmpty(_onComplete)) return;
        foreach (var c in GetComponents<MonoBehaviour>())
        {
            var m = c.GetType().GetMethod(_onComplete, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                null, Type.EmptyTypes, null);
            if (m != null)
            {
                m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }

    /// <summary>
    /// The eased fraction of t (0..1), after Robert Penner's easing equations.
    /// </summary>
    private static float Ease(EaseType type, float t)
    {
        var name = type.ToString();
        if (type == EaseType.linear || type == EaseType.punch) return t;
        if (type == EaseType.spring)
        {
            return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
        }
        Func<float, float> easeIn = EaseIn(name.Replace("easeInOut", "").Replace("easeIn", "").Replace("easeOut", ""));
        if (name.StartsWith("easeInOut", StringComparison.Ordinal))
        {
            return t < 0.5f ? easeIn(2f * t) / 2f : 1f - easeIn(2f - 2f * t) / 2f;
        }
        if (name.StartsWith("easeOut", StringComparison.Ordinal))
        {
            return 1f - easeIn(1f - t);
        }
        return easeIn(t);
    }

    private static Func<float, float> EaseIn(string family)
    {
        switch (family)
        {
            case "Quad": return t => t * t;
            case "Cubic": return t => t * t * t;
            case "Quart": return t => t * t * t * t;
            case "Quint": return t => t * t * t * t * t;
            case "Sine": return t => 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case "Expo": return t => t <= 0f ? 0f : Pow(2f, 10f * (t - 1f));
            case "Circ": return t => 1f - Mathf.Sqrt(1f - t * t);
            case "Back": return t => t * t * (2.70158f * t - 1.70158f);
            case "Elastic": return t => t <= 0f || t >= 1f ? t : -Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
            default: return t => 1f - BounceOut(1f - t);
        }
    }

    private static float Pow(float f, float p)
    {
        return (float)Math.Pow(f, p);
    }

    private static float BounceOut(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
