// Stand-in for the LeanTween asset (DentedPixel): LTDescr, one running tween and its settings, and LeanTweenType.
using System;
using UnityEngine;

/// <summary>
/// Only five types exist here, so their numbers differ from those in LeanTween's enum, which has
/// many more types between linear and easeOutQuint, such as easeOutQuad.
/// </summary>
public enum LeanTweenType
{
    notUsed,
    linear,
    easeOutQuint,
    easeOutCirc,
    punch
}

public class LTDescr
{
    internal readonly GameObject trackedObject;
    internal float time;
    internal float delay;
    internal bool useUnscaledTime;

    readonly Action init;
    readonly Action<float> step;
    Func<float, float> ease = Linear;
    float passed;
    bool started;
    bool reversed;
    int loops;
    int legsDone;
    bool pingPong;
    Action onStart;
    Action<float> onUpdateFloat;
    Action<Vector3> onUpdateVector3;
    Action onComplete;
    Action<object> onCompleteObject;
    object onCompleteParam;

    internal LTDescr(int id, GameObject trackedObject, float time, Action init, Action<float> step)
    {
        this.id = id;
        this.trackedObject = trackedObject;
        this.time = time;
        this.init = init;
        this.step = step;
    }

    public int id { get; }

    public float ratioPassed => time <= 0f ? (started ? 1f : 0f) : Mathf.Clamp01(passed / time);

    // Moves the tween on by dt seconds; true once it has finished.
    internal bool Advance(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return false;
            dt = -delay;
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            init?.Invoke();
            onStart?.Invoke();
        }
        passed += dt;
        float ratio = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
        step?.Invoke(ease(reversed ? 1f - ratio : ratio));
        if (ratio < 1f) return false;
        if (!pingPong) return true;
        legsDone++;
        if (loops > 0 && legsDone >= loops * 2) return true;
        reversed = !reversed;
        passed = time > 0f ? passed - time : 0f;
        return false;
    }

    internal void UpdateValue(float value) => onUpdateFloat?.Invoke(value);

    internal void UpdateValue(Vector3 value) => onUpdateVector3?.Invoke(value);

    internal void Complete()
    {
        onComplete?.Invoke();
        onCompleteObject?.Invoke(onCompleteParam);
    }

    // Settings

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        useUnscaledTime = useUnScaledTime;
        return this;
    }

    // Goes there and back; loops counts the round trips, none or fewer for ever.
    public LTDescr setLoopPingPong(int loops)
    {
        pingPong = true;
        this.loops = loops;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        switch (easeType)
        {
            case LeanTweenType.easeOutQuint: ease = t => 1f - Mathf.Pow(1f - t, 5f); break;
            case LeanTweenType.easeOutCirc: ease = t => Mathf.Sqrt(1f - (t - 1f) * (t - 1f)); break;
            case LeanTweenType.punch: ease = Punch; break;
            default: ease = Linear; break;
        }
        return this;
    }

    public LTDescr setEase(AnimationCurve easeCurve)
    {
        ease = easeCurve.Evaluate;
        return this;
    }

    public LTDescr setEaseInOutSine()
    {
        ease = t => -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
        return this;
    }

    public LTDescr setEaseInOutCirc()
    {
        ease = t => t < 0.5f
            ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f
            : (Mathf.Sqrt(1f - (2f - 2f * t) * (2f - 2f * t)) + 1f) / 2f;
        return this;
    }

    // Callbacks

    public LTDescr setOnStart(Action onStart)
    {
        this.onStart = onStart;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector3> onUpdate)
    {
        onUpdateVector3 = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete)
    {
        onCompleteObject = onComplete;
        return this;
    }

    // Easing curves of the ratio t in [0, 1]

    static float Linear(float t) => t;

    internal static float EaseOutQuart(float t) => 1f - Mathf.Pow(1f - t, 4f);

    // Shoots past the target and settles back where it started.
    static float Punch(float t) => Mathf.Sin(3f * Mathf.PI * t) * (1f - t);
}
