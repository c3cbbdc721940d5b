// Stand-in for the LeanTween plug-in's LTDescr and LTRect (plain headless engine replacement): one
// tween's description and running state. It interpolates in virtual time with its ease, honours
// delay, loops (clamp, ping-pong) and ignoreTimeScale, fires onStart, onUpdate and onComplete in
// order, writes its target each frame and ends exactly on its end value.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>The plug-in's legacy GUI rectangle; tweens made on GameObjects carry none (null).</summary>
public class LTRect { }

public class LTDescr
{
    internal enum Kind
    {
        Value, Callback, Move, MoveY, MoveLocal, MoveLocalX, MoveLocalY, MoveAnchored,
        Scale, Rotate, RotateZ, Alpha, Color, TextAlpha
    }

    const float Eps = 1e-5f;
    static int _nextId;

    public int uniqueId { get; }
    /// <summary>The id to cancel the tween by (LeanTween.cancel(gameObject, id)).</summary>
    public int id => uniqueId;
    public LTRect ltRect;

    internal readonly Kind kind;
    internal readonly GameObject owner;
    internal readonly Transform trans;
    internal Vector4 from, to;
    internal bool fromGiven;
    internal float time, passed, delay;
    internal int direction = 1;
    internal int loopCount;
    internal LeanTweenType loopType = LeanTweenType.once;
    internal LeanTweenType easeType = LeanTweenType.linear;
    internal bool ignoreTimeScale, destroyOnComplete, started, removed;
    internal readonly int createdFrame;
    Action _onComplete;
    Action<Vector4> _onUpdate;

    internal LTDescr(Kind kind, GameObject owner, Vector4 to, float time)
    {
        uniqueId = ++_nextId;
        this.kind = kind;
        this.owner = owner;
        trans = kind == Kind.Value || kind == Kind.Callback ? null : owner.transform;
        this.to = to;
        this.time = time;
        createdFrame = Time.frameCount;
    }

    // ---- the setters the game chains
    public LTDescr setEase(LeanTweenType easeType) { this.easeType = easeType; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { ignoreTimeScale = useUnScaledTime; return this; }
    public LTDescr setDestroyOnComplete(bool doesDestroy) { destroyOnComplete = doesDestroy; return this; }

    /// <summary>Back and forth for ever.</summary>
    public LTDescr setLoopPingPong()
    {
        loopType = LeanTweenType.pingPong;
        if (loopCount == 0) loopCount = -1;
        return this;
    }
    /// <summary>Back and forth this many times (-1: for ever); each time is two passes.</summary>
    public LTDescr setLoopPingPong(int loops)
    {
        loopType = LeanTweenType.pingPong;
        loopCount = loops < 0 ? -1 : loops * 2;
        return this;
    }
    /// <summary>The number of passes (a ping-pong's there and back are two); a tween that did not loop
    /// yet restarts from its start value each pass.</summary>
    public LTDescr setLoopCount(int loopCount)
    {
        if (loopType == LeanTweenType.once) loopType = LeanTweenType.clamp;
        this.loopCount = loopCount;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete) { _onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { _onUpdate = v => onUpdate(v.x); return this; }
    // The optional parameter object (unused here) makes an untyped lambda that fits both Vector2 and
    // Vector3 take the Vector3 form, as with the plug-in; the value reaches either form the same.
    public LTDescr setOnUpdate(Action<Vector2> onUpdate, object onUpdateParam = null) { _onUpdate = v => onUpdate(new Vector2(v.x, v.y)); return this; }
    public LTDescr setOnUpdate(Action<Vector3> onUpdate) { _onUpdate = v => onUpdate(new Vector3(v.x, v.y, v.z)); return this; }
    public LTDescr setOnUpdate(Action<Vector3> onUpdate, object onUpdateParam) => setOnUpdate(onUpdate);
    public LTDescr setOnUpdate(Action<Color> onUpdate) { _onUpdate = v => onUpdate(new Color(v.x, v.y, v.z, v.w)); return this; }
    public LTDescr setOnUpdateColor(Action<Color> onUpdate) => setOnUpdate(onUpdate);
    /// <summary>The typed form (setOnUpdate&lt;float&gt;(...)): float, Vector2, Vector3 or Color.</summary>
    public LTDescr setOnUpdate<T>(Action<T> onUpdate)
    {
        var t = typeof(T);
        if (t == typeof(float)) return setOnUpdate((Action<float>)(object)onUpdate);
        if (t == typeof(Vector2)) return setOnUpdate((Action<Vector2>)(object)onUpdate, null);
        if (t == typeof(Vector3)) return setOnUpdate((Action<Vector3>)(object)onUpdate);
        if (t == typeof(Color)) return setOnUpdate((Action<Color>)(object)onUpdate);
        throw new ArgumentException("LeanTween: setOnUpdate does not take a " + t.Name);
    }

    internal bool OwnerDestroyed => !(owner is null) && !owner;

    // ---- running
    internal void Step(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > Eps) return;
            dt = Math.Max(0f, -delay);
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            Init();
        }
        if (kind == Kind.Callback)
        {
            passed += dt;
            if (passed >= time - Eps) Finish();
            return;
        }

        passed += dt * direction;
        bool passDone = direction > 0 ? passed >= time - Eps : passed <= Eps;
        if (!passDone)
        {
            Show(ValueAt(passed / time));
            return;
        }

        // A pass ended: the end value exactly, then finish or loop.
        Vector4 end = LTEasing.Returns(easeType) ? from : direction > 0 ? to : from;
        bool last = loopType == LeanTweenType.once || loopCount == 1;
        if (last)
        {
            Show(end);
            if (!removed) Finish();
            return;
        }
        if (loopCount > 0) loopCount--;
        float overflow = Math.Max(0f, direction > 0 ? passed - time : -passed);
        if (time > 0f) overflow %= time; else overflow = 0f;
        if (loopType == LeanTweenType.pingPong)
        {
            direction = -direction;
            passed = direction > 0 ? overflow : time - overflow;
        }
        else passed = overflow;
        Show(time > 0f ? ValueAt(passed / time) : end);
    }

    Vector4 ValueAt(float ratio)
    {
        float e = LTEasing.Ease(easeType, Mathf.Clamp01(ratio));
        return from + (to - from) * e;
    }

    void Show(Vector4 v)
    {
        Apply(v);
        _onUpdate?.Invoke(v);
    }

    internal void Finish()
    {
        LeanTween.Remove(this);
        if (destroyOnComplete && owner) UnityEngine.Object.Destroy(owner);
        _onComplete?.Invoke();
    }

    internal void CallOnComplete() => _onComplete?.Invoke();

    // ---- what each kind of tween reads at its start and writes each frame
    void Init()
    {
        switch (kind)
        {
            case Kind.Move: if (!fromGiven) from = trans.position; break;
            case Kind.MoveY: if (!fromGiven) from.x = trans.position.y; break;
            case Kind.MoveLocal: if (!fromGiven) from = trans.localPosition; break;
            case Kind.MoveLocalX: if (!fromGiven) from.x = trans.localPosition.x; break;
            case Kind.MoveLocalY: if (!fromGiven) from.x = trans.localPosition.y; break;
            case Kind.MoveAnchored: if (!fromGiven) from = ((RectTransform)trans).anchoredPosition3D; break;
            case Kind.Scale: if (!fromGiven) from = trans.localScale; break;
            case Kind.Rotate:
                {
                    if (!fromGiven) from = trans.eulerAngles;
                    to = new Vector4(ClosestRot(from.x, to.x), ClosestRot(from.y, to.y), ClosestRot(from.z, to.z), 0f);
                    break;
                }
            case Kind.RotateZ:
                if (!fromGiven) from.x = trans.eulerAngles.z;
                to.x = ClosestRot(from.x, to.x);
                break;
            case Kind.Alpha:
            case Kind.TextAlpha:
                if (!fromGiven) { var c = FirstColor(); from.x = c.HasValue ? c.Value.a : 1f; }
                break;
            case Kind.Color:
                if (!fromGiven) { var c = FirstColor(); from = c ?? Color.white; }
                break;
        }
    }

    void Apply(Vector4 v)
    {
        switch (kind)
        {
            case Kind.Move: trans.position = v; break;
            case Kind.MoveY: { var p = trans.position; p.y = v.x; trans.position = p; break; }
            case Kind.MoveLocal: trans.localPosition = v; break;
            case Kind.MoveLocalX: { var p = trans.localPosition; p.x = v.x; trans.localPosition = p; break; }
            case Kind.MoveLocalY: { var p = trans.localPosition; p.y = v.x; trans.localPosition = p; break; }
            case Kind.MoveAnchored: ((RectTransform)trans).anchoredPosition3D = v; break;
            case Kind.Scale: trans.localScale = v; break;
            case Kind.Rotate: trans.eulerAngles = v; break;
            case Kind.RotateZ: { var e = trans.eulerAngles; e.z = v.x; trans.eulerAngles = e; break; }
            case Kind.Alpha:
            case Kind.TextAlpha:
                foreach (var (c, p) in ColorTargets())
                {
                    var col = (Color)p.GetValue(c);
                    col.a = v.x;
                    p.SetValue(c, col);
                }
                break;
            case Kind.Color:
                foreach (var (c, p) in ColorTargets()) p.SetValue(c, new Color(v.x, v.y, v.z, v.w));
                break;
        }
    }

    static float ClosestRot(float from, float to)
    {
        float minus = to - 360f, plus = to + 360f;
        float d = Math.Abs(to - from), dm = Math.Abs(minus - from), dp = Math.Abs(plus - from);
        if (d <= dm && d <= dp) return to;
        return dm < dp ? minus : plus;
    }

    // Coloured components (sprite renderers, UI graphics, texts: whatever has a Color "color"
    // property): alpha and color reach the object and its children; textAlpha only texts.
    static readonly Dictionary<Type, PropertyInfo> _colorProps = new Dictionary<Type, PropertyInfo>();

    static PropertyInfo ColorProp(Type t)
    {
        if (_colorProps.TryGetValue(t, out var p)) return p;
        p = t.GetProperty("color", BindingFlags.Public | BindingFlags.Instance, null, typeof(Color), Type.EmptyTypes, null);
        if (p != null && !(p.CanRead && p.CanWrite)) p = null;
        _colorProps[t] = p;
        return p;
    }

    static bool IsText(Type t)
    {
        for (; t != null; t = t.BaseType)
            if (t.FullName == "UnityEngine.UI.Text" || t.FullName == "TMPro.TMP_Text" || t.FullName == "UnityEngine.TextMesh") return true;
        return false;
    }

    IEnumerable<(Component, PropertyInfo)> ColorTargets()
    {
        if (!owner) yield break;
        foreach (var c in owner.GetComponentsInChildren<Component>(true))
        {
            if (!c) continue;
            var p = ColorProp(c.GetType());
            if (p == null) continue;
            if (kind == Kind.TextAlpha && !IsText(c.GetType())) continue;
            yield return (c, p);
        }
    }

    Color? FirstColor()
    {
        foreach (var (c, p) in ColorTargets()) return (Color)p.GetValue(c);
        return null;
    }
}
