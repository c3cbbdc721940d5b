// Stand-in for the LeanTween plug-in's LeanTween class (plain headless engine replacement): starts
// tweens on GameObjects (value, move, scale, rotate, alpha, color, delayedCall) and cancels them.
// The tweens run in virtual time from EngineLoop's updater (a tween started during frame N first
// advances in frame N+1); one whose GameObject has been destroyed stops silently; EngineLoop.Reset
// clears them all.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class LeanTween
{
    static readonly List<LTDescr> _tweens = new List<LTDescr>();

    static LeanTween()
    {
        EngineLoop.AddUpdater(Update);
        EngineLoop.AddResetter(() => _tweens.Clear());
    }

    static LTDescr Push(LTDescr d)
    {
        _tweens.Add(d);
        return d;
    }

    internal static void Remove(LTDescr d)
    {
        d.removed = true;
        _tweens.Remove(d);
    }

    static void Update()
    {
        if (_tweens.Count == 0) return;
        int frame = Time.frameCount;
        foreach (var t in _tweens.ToArray())
        {
            if (t.removed || t.createdFrame == frame) continue;
            if (t.OwnerDestroyed) { Remove(t); continue; }
            try { t.Step(t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime); }
            catch (Exception e)
            {
                EngineLoop.Exceptions.Add(e);
                Debug.LogException(e);
            }
        }
    }

    static Vector4 V(float x) => new Vector4(x, 0f, 0f, 0f);
    static GameObject Owner(GameObject go) => go ?? throw new NullReferenceException("LeanTween: the GameObject is null");

    // ---- value tweens: the value goes to onUpdate
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
        => Push(new LTDescr(LTDescr.Kind.Value, gameObject, V(to), time) { from = V(from), fromGiven = true });
    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time)
        => Push(new LTDescr(LTDescr.Kind.Value, gameObject, to, time) { from = from, fromGiven = true });
    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
        => Push(new LTDescr(LTDescr.Kind.Value, gameObject, to, time) { from = from, fromGiven = true });
    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
        => Push(new LTDescr(LTDescr.Kind.Value, gameObject, to, time) { from = from, fromGiven = true });

    // ---- position
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
        => Push(new LTDescr(LTDescr.Kind.Move, Owner(gameObject), to, time));
    /// <summary>Moves a RectTransform's anchoredPosition3D.</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
        => Push(new LTDescr(LTDescr.Kind.MoveAnchored, Owner(rectTrans?.gameObject), to, time));
    public static LTDescr moveY(GameObject gameObject, float to, float time)
        => Push(new LTDescr(LTDescr.Kind.MoveY, Owner(gameObject), V(to), time));
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
        => Push(new LTDescr(LTDescr.Kind.MoveLocal, Owner(gameObject), to, time));
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
        => Push(new LTDescr(LTDescr.Kind.MoveLocalX, Owner(gameObject), V(to), time));
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
        => Push(new LTDescr(LTDescr.Kind.MoveLocalY, Owner(gameObject), V(to), time));

    // ---- scale and rotation (world Euler angles, the shortest way round)
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
        => Push(new LTDescr(LTDescr.Kind.Scale, Owner(gameObject), to, time));
    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time)
        => Push(new LTDescr(LTDescr.Kind.Scale, Owner(rectTransform?.gameObject), to, time));
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
        => Push(new LTDescr(LTDescr.Kind.Rotate, Owner(gameObject), to, time));
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
        => Push(new LTDescr(LTDescr.Kind.RotateZ, Owner(gameObject), V(to), time));

    // ---- colour: the coloured components (sprites, UI graphics, texts) of the object and its children
    public static LTDescr alpha(GameObject gameObject, float to, float time)
        => Push(new LTDescr(LTDescr.Kind.Alpha, Owner(gameObject), V(to), time));
    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
        => Push(new LTDescr(LTDescr.Kind.Alpha, Owner(rectTransform?.gameObject), V(to), time));
    public static LTDescr color(GameObject gameObject, Color to, float time)
        => Push(new LTDescr(LTDescr.Kind.Color, Owner(gameObject), to, time));
    /// <summary>The alpha of the texts (UI Text, TextMesh Pro) on the RectTransform's object and children.</summary>
    public static LTDescr textAlpha(RectTransform rectTransform, float to, float time)
        => Push(new LTDescr(LTDescr.Kind.TextAlpha, Owner(rectTransform?.gameObject), V(to), time));

    /// <summary>Calls back once after the given time (a tween of no object: cancelled by id only).</summary>
    public static LTDescr delayedCall(float delayTime, Action callback)
        => Push(new LTDescr(LTDescr.Kind.Callback, null, Vector4.zero, delayTime).setOnComplete(callback));

    // ---- cancel
    public static void cancel(GameObject gameObject) => cancel(gameObject, false);
    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        if (gameObject is null) return;
        foreach (var t in _tweens.Where(t => ReferenceEquals(t.owner, gameObject)).ToList())
        {
            if (t.removed) continue;
            Remove(t);
            if (callOnComplete) t.CallOnComplete();
        }
    }
    /// <summary>Cancels the tween of that id, of any object; an unknown or spent id does nothing.</summary>
    public static void cancel(int uniqueId)
    {
        var t = _tweens.FirstOrDefault(x => x.uniqueId == uniqueId);
        if (t != null) Remove(t);
    }
    public static void cancel(GameObject gameObject, int uniqueId) => cancel(gameObject, uniqueId, false);
    public static void cancel(GameObject gameObject, int uniqueId, bool callOnComplete)
    {
        var t = _tweens.FirstOrDefault(x => x.uniqueId == uniqueId);
        if (t == null || !(t.owner is null || ReferenceEquals(t.owner, gameObject))) return;
        Remove(t);
        if (callOnComplete) t.CallOnComplete();
    }
    public static void cancel(LTRect ltRect, int uniqueId)
    {
        var t = _tweens.FirstOrDefault(x => x.uniqueId == uniqueId);
        if (t != null && ReferenceEquals(t.ltRect, ltRect)) Remove(t);
    }
}
