// Stand-in for the LeanTween tweening library: static tween factories; a hidden runner object advances the tweens each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTween runner;

    void Update() { Step(Time.deltaTime); }

    /// <summary>Advances every running tween by dt seconds; the runner calls it once a frame.</summary>
    public static void Step(float dt)
    {
        foreach (var t in tweens.ToArray())
        {
            if (!tweens.Contains(t)) continue;
            if (t.hasOwner && t.gameObject == null) { tweens.Remove(t); continue; }
            bool done;
            try { done = t.Advance(dt); }
            catch (Exception ex) { Debug.LogException(ex); done = true; }
            if (!done) continue;
            tweens.Remove(t);
            if (t.onComplete != null) t.onComplete();
        }
    }

    static LTDescr Add(GameObject owner, float time)
    {
        if (runner == null)
        {
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTween>();
        }
        var d = new LTDescr(owner, time);
        tweens.Add(d);
        return d;
    }

    // ---- values ----
    public static LTDescr value(float from, float to, float time) { return value(null, from, to, time); }
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var d = Add(gameObject, time);
        d.apply = r => d.FireFloat(Mathf.LerpUnclamped(from, to, r));
        return d;
    }
    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }
    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        var d = Add(gameObject, time);
        d.apply = r => { if (d.onUpdateColor != null) d.onUpdateColor(Color.LerpUnclamped(from, to, r)); d.FireFloat(r); };
        return d;
    }
    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }
    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        var d = Add(gameObject, time);
        d.apply = r =>
        {
            var v = Vector3.LerpUnclamped(from, to, r);
            if (d.onUpdateVector2 != null) d.onUpdateVector2(v);
            d.FireFloat(r);
        };
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<Vector2> callOnUpdate, Vector2 from, Vector2 to, float time)
    {
        return value(gameObject, (Vector3)from, (Vector3)to, time).setOnUpdateVector2(callOnUpdate);
    }

    static LTDescr Tween(GameObject owner, float time, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> target)
    {
        var d = Add(owner, time);
        Vector3 from = Vector3.zero, to = Vector3.zero;
        d.begin = () => { from = get(); to = target(from); };
        d.apply = r =>
        {
            var v = Vector3.LerpUnclamped(from, to, r);
            set(v);
            d.FireFloat(r);
        };
        return d;
    }
    static LTDescr TweenFloat(GameObject owner, float time, Func<float> get, Action<float> set, float to)
    {
        var d = Add(owner, time);
        float from = 0f;
        d.begin = () => from = get();
        d.apply = r => { var v = Mathf.LerpUnclamped(from, to, r); set(v); d.FireFloat(v); };
        return d;
    }
    static LTDescr TweenColor(GameObject owner, float time, Func<Color> get, Action<Color> set, Func<Color, Color> target)
    {
        var d = Add(owner, time);
        Color from = Color.white, to = Color.white;
        d.begin = () => { from = get(); to = target(from); };
        d.apply = r =>
        {
            var c = Color.LerpUnclamped(from, to, r);
            set(c);
            if (d.onUpdateColor != null) d.onUpdateColor(c);
            d.FireFloat(r);
        };
        return d;
    }

    // ---- transforms ----
    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Tween(gameObject, time, () => t.position, v => t.position = v, f => new Vector3(f.x, to, f.z));
    }
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Tween(gameObject, time, () => t.localPosition, v => t.localPosition = v, f => to);
    }
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Tween(gameObject, time, () => t.localPosition, v => t.localPosition = v, f => new Vector3(to, f.y, f.z));
    }
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Tween(gameObject, time, () => t.localPosition, v => t.localPosition = v, f => new Vector3(f.x, to, f.z));
    }
    /// <summary>Follows a bezier path given as groups of four points: start, end control, start control, end.</summary>
    public static LTDescr moveLocal(GameObject gameObject, Vector3[] path, float time)
    {
        var t = gameObject.transform;
        var d = Add(gameObject, time);
        d.apply = r => { var v = Bezier(path, r); t.localPosition = v; d.FireFloat(r); };
        return d;
    }
    /// <summary>Follows a Catmull-Rom spline through the points; the first and last points only shape the ends.</summary>
    public static LTDescr moveSplineLocal(GameObject gameObject, Vector3[] path, float time)
    {
        var t = gameObject.transform;
        var d = Add(gameObject, time);
        d.apply = r => { var v = Spline(path, r); t.localPosition = v; d.FireFloat(r); };
        return d;
    }
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Tween(gameObject, time, () => t.localScale, v => t.localScale = v, f => to);
    }
    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time) { return scale(rectTransform.gameObject, to, time); }

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Tween(gameObject, time, () => t.eulerAngles, v => t.eulerAngles = v,
            f => new Vector3(ClosestRot(f.x, to.x), ClosestRot(f.y, to.y), ClosestRot(f.z, to.z)));
    }
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Tween(gameObject, time, () => t.localEulerAngles, v => t.localEulerAngles = v, f => to);
    }
    /// <summary>Turns the object by add degrees about a world axis through its pivot.</summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        var t = gameObject.transform;
        Quaternion start = Quaternion.identity;
        return TweenFloat(gameObject, time, () => { start = t.rotation; return 0f; }, a => t.rotation = Quaternion.AngleAxis(a, axis) * start, add);
    }
    /// <summary>Turns the object by add degrees about an axis in its own space.</summary>
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        var t = gameObject.transform;
        Quaternion start = Quaternion.identity;
        return TweenFloat(gameObject, time, () => { start = t.localRotation; return 0f; }, a => t.localRotation = start * Quaternion.AngleAxis(a, axis), add);
    }

    // ---- UI ----
    public static LTDescr move(RectTransform rectTransform, Vector3 to, float time)
    {
        return Tween(rectTransform.gameObject, time, () => UiMember.Get<Vector3>(rectTransform, "anchoredPosition3D"), v => UiMember.Set(rectTransform, "anchoredPosition3D", v), f => to);
    }
    public static LTDescr moveX(RectTransform rectTransform, float to, float time)
    {
        return Tween(rectTransform.gameObject, time, () => UiMember.Get<Vector3>(rectTransform, "anchoredPosition3D"), v => UiMember.Set(rectTransform, "anchoredPosition3D", v), f => new Vector3(to, f.y, f.z));
    }
    public static LTDescr moveY(RectTransform rectTransform, float to, float time)
    {
        return Tween(rectTransform.gameObject, time, () => UiMember.Get<Vector3>(rectTransform, "anchoredPosition3D"), v => UiMember.Set(rectTransform, "anchoredPosition3D", v), f => new Vector3(f.x, to, f.z));
    }
    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return TweenFloat(canvasGroup.gameObject, time, () => UiMember.Get<float>(canvasGroup, "alpha"), a => UiMember.Set(canvasGroup, "alpha", a), to);
    }
    /// <summary>Tweens the colour of the UI graphic (Image, Text...) on the rect.</summary>
    public static LTDescr color(RectTransform rectTransform, Color to, float time)
    {
        var g = rectTransform.GetComponent<UnityEngine.UI.Graphic>();
        return TweenColor(rectTransform.gameObject, time, () => UiMember.Get<Color>(g, "color"), c => UiMember.Set(g, "color", c), f => to);
    }
    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        var g = rectTransform.GetComponent<UnityEngine.UI.Graphic>();
        return TweenColor(rectTransform.gameObject, time, () => UiMember.Get<Color>(g, "color"), c => UiMember.Set(g, "color", c), f => new Color(f.r, f.g, f.b, to));
    }
    public static LTDescr colorText(RectTransform rectTransform, Color to, float time)
    {
        var g = rectTransform.GetComponent<UnityEngine.UI.Text>();
        return TweenColor(rectTransform.gameObject, time, () => UiMember.Get<Color>(g, "color"), c => UiMember.Set(g, "color", c), f => to);
    }
    public static LTDescr alphaText(RectTransform rectTransform, float to, float time)
    {
        var g = rectTransform.GetComponent<UnityEngine.UI.Text>();
        return TweenColor(rectTransform.gameObject, time, () => UiMember.Get<Color>(g, "color"), c => UiMember.Set(g, "color", c), f => new Color(f.r, f.g, f.b, to));
    }

    // ---- calls ----
    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, delayTime).setOnComplete(callback);
    }

    // ---- control ----
    public static bool isTweening(GameObject gameObject)
    {
        return gameObject != null && tweens.Exists(t => t.gameObject == gameObject);
    }
    public static bool isTweening(int uniqueId) { return tweens.Exists(t => t.uniqueId == uniqueId); }

    public static void cancel(GameObject gameObject) { cancel(gameObject, false); }
    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        foreach (var t in tweens.FindAll(t => t.hasOwner && t.gameObject == gameObject)) Remove(t, callOnComplete);
    }
    /// <summary>
    /// This stub ignores the gameObject argument and cancels by id alone, unlike LeanTween, which
    /// also requires the tween to belong to that object.
    /// </summary>
    public static void cancel(GameObject gameObject, int uniqueId) { cancel(uniqueId, false); }
    public static void cancel(int uniqueId) { cancel(uniqueId, false); }
    public static void cancel(int uniqueId, bool callOnComplete)
    {
        var t = tweens.Find(x => x.uniqueId == uniqueId);
        if (t != null) Remove(t, callOnComplete);
    }
    static void Remove(LTDescr t, bool callOnComplete)
    {
        tweens.Remove(t);
        if (callOnComplete && t.onComplete != null) t.onComplete();
    }

    static float ClosestRot(float from, float to)
    {
        float minus = to - 360f, plus = to + 360f;
        float a = Mathf.Abs(to - from), b = Mathf.Abs(minus - from), c = Mathf.Abs(plus - from);
        return a < b && a < c ? to : b < c ? minus : plus;
    }
    static Vector3 Bezier(Vector3[] p, float r)
    {
        int segments = p.Length / 4;
        if (segments == 0) return p.Length > 0 ? p[p.Length - 1] : Vector3.zero;
        float f = Mathf.Clamp01(r) * segments;
        int i = Mathf.Min((int)f, segments - 1);
        float u = f - i;
        Vector3 a = p[i * 4], c1 = p[i * 4 + 2], c2 = p[i * 4 + 1], b = p[i * 4 + 3];
        float v = 1f - u;
        return a * (v * v * v) + c1 * (3f * v * v * u) + c2 * (3f * v * u * u) + b * (u * u * u);
    }
    static Vector3 Spline(Vector3[] p, float r)
    {
        if (p.Length < 4) return p.Length > 0 ? p[p.Length - 1] : Vector3.zero;
        int sections = p.Length - 3;
        float f = Mathf.Clamp01(r) * sections;
        int i = Mathf.Min((int)f, sections - 1);
        float u = f - i;
        Vector3 a = p[i], b = p[i + 1], c = p[i + 2], d = p[i + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }
}
