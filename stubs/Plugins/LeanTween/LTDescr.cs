// Stand-in for LeanTween's LTDescr: one tween (duration, delay, easing, loops, callbacks), advanced by LeanTween's runner.
using System;
using UnityEngine;

public class LTDescr
{
    static int lastId;

    public int uniqueId { get; private set; }
    public int id { get { return uniqueId; } }
    public float time;
    public float passed;
    public float delay;
    public GameObject gameObject { get; private set; }

    internal bool hasOwner;
    bool started;
    float direction = 1f;
    int loopCount;
    LeanTweenType loopType = LeanTweenType.once;
    LeanTweenType easeType = LeanTweenType.linear;

    // begin reads the target's start values when the tween starts (after its delay); apply sets the value for an eased ratio.
    internal Action begin;
    internal Action<float> apply;

    internal Action onComplete;
    Action onStart;
    internal Action<float> onUpdateFloat;
    internal Action<float, object> onUpdateFloatObject;
    internal object onUpdateParam;
    internal Action<Color> onUpdateColor;
    internal Action<Vector2> onUpdateVector2;

    internal LTDescr(GameObject owner, float time)
    {
        uniqueId = ++lastId;
        gameObject = owner;
        hasOwner = !ReferenceEquals(owner, null);
        this.time = time;
    }

    public LTDescr setEase(LeanTweenType ease) { easeType = ease; return this; }
    public LTDescr setEaseInOutCubic() { return setEase(LeanTweenType.easeInOutCubic); }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<float, object> onUpdate, object onUpdateParam = null) { onUpdateFloatObject = onUpdate; this.onUpdateParam = onUpdateParam; return this; }
    public LTDescr setOnUpdate(Action<Color> onUpdate) { onUpdateColor = onUpdate; return this; }
    public LTDescr setOnUpdateColor(Action<Color> onUpdate) { onUpdateColor = onUpdate; return this; }
    public LTDescr setOnUpdateVector2(Action<Vector2> onUpdate) { onUpdateVector2 = onUpdate; return this; }

    /// <summary>Runs the completion callback now (the tween itself is left as it is).</summary>
    public void callOnCompletes() { if (onComplete != null) onComplete(); }

    /// <summary>Clears the description: no callbacks, no delay, no loops, back to the start.</summary>
    public void reset()
    {
        passed = delay = 0f; direction = 1f; loopCount = 0; started = false;
        loopType = LeanTweenType.once; easeType = LeanTweenType.linear;
        begin = null; apply = null; onComplete = null; onStart = null;
        onUpdateFloat = null; onUpdateFloatObject = null; onUpdateParam = null; onUpdateColor = null; onUpdateVector2 = null;
    }

    /// <summary>Plays the tween this many times (-1: for ever); with ping-pong each leg counts once.</summary>
    public LTDescr setRepeat(int repeat)
    {
        loopCount = repeat;
        if (repeat != 0 && repeat != 1 && loopType == LeanTweenType.once) loopType = LeanTweenType.clamp;
        return this;
    }
    public LTDescr setLoopPingPong()
    {
        loopType = LeanTweenType.pingPong;
        if (loopCount == 0) loopCount = -1;
        return this;
    }
    /// <summary>Goes there and back loops times (-1: for ever).</summary>
    public LTDescr setLoopPingPong(int loops)
    {
        loopType = LeanTweenType.pingPong;
        loopCount = loops == -1 ? -1 : loops * 2;
        return this;
    }

    internal void FireFloat(float value)
    {
        if (onUpdateFloat != null) onUpdateFloat(value);
        if (onUpdateFloatObject != null) onUpdateFloatObject(value, onUpdateParam);
    }

    /// <summary>Advances by dt seconds; true when the tween has ended.</summary>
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
            if (begin != null) begin();
            if (onStart != null) onStart();
        }
        passed += dt * direction;
        bool finished = direction > 0f ? passed >= time : passed <= 0f;
        passed = Mathf.Clamp(passed, 0f, time);
        float ratio = time > 0f ? passed / time : (direction > 0f ? 1f : 0f);
        if (apply != null) apply(Ease(easeType, ratio));
        if (!finished) return false;
        if (loopType == LeanTweenType.once || loopCount == 1) return true;
        if (loopCount > 1) loopCount--;
        if (loopType == LeanTweenType.pingPong) direction = -direction;
        else passed = 0f;
        return false;
    }

    static float Ease(LeanTweenType type, float t)
    {
        const float pi = Mathf.PI;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
            case LeanTweenType.easeInQuart: return t * t * t * t;
            case LeanTweenType.easeOutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
            case LeanTweenType.easeInOutQuart: { if (t < 0.5f) return 8f * t * t * t * t; float u = t - 1f; return 1f - 8f * u * u * u * u; }
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * pi / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * pi / 2f);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(pi * t) - 1f) / 2f;
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
            case LeanTweenType.easeOutCirc: { float u = t - 1f; return Mathf.Sqrt(1f - u * u); }
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - (-2f * t + 2f) * (-2f * t + 2f)) + 1f) / 2f;
            case LeanTweenType.easeOutBack: { const float s = 1.70158f; float u = t - 1f; return 1f + (s + 1f) * u * u * u + s * u * u; }
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * pi / 3f)) + 1f;
            // Ease types not listed here, such as easeInCirc, easeInBack and the bounce and spring
            // ones, fall back to linear in this stub, unlike LeanTween, which eases each of them.
            default: return t;
        }
    }
}
