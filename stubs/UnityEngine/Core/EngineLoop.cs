// The headless engine's runtime (no Unity counterpart; it stands in for the Unity player loop):
// virtual time, the frame loop (Start, Update, Invoke, coroutines, tweens, LateUpdate, end of
// frame, destroys, scene loads), the lifecycle messages found by reflection, and the entry points
// the host and the tests drive it by.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Each frame advances the virtual clock by exactly one thirtieth of a second, whatever the
        /// wall clock does; Unity's frame time follows real elapsed time.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        internal sealed class InvokeEntry { public string Method; public float Due; public float Repeat; public int AddedFrame; }

        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> _startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> _destroyQueue = new List<(Object, float)>();
        static readonly List<Action> _updaters = new List<Action>();
        static readonly List<Action> _frameStart = new List<Action>();
        static readonly List<Action> _resetters = new List<Action>();
        static List<MonoBehaviour> _batch;
        static int _batchDepth;

        /// <summary>Exceptions thrown by game code inside messages, coroutines and callbacks (Unity logs and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool QuitRequested { get; internal set; }
        internal static int SceneForNewObjects => _buildScene != 0 ? _buildScene : SceneManager.ActiveHandle;
        internal static int _buildScene;
        internal static bool BuildingAsset;
        static float _fixedTime;
        internal static bool SuppressFill;

        // ---- driving the loop
        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void Seconds(float s) => Frames(Mathf.Max(1, Mathf.CeilToInt(s / FrameTime - 0.0001f)));

        public static void Frame()
        {
            Time.BeginFrame(FrameTime);
            Canvas.ForceUpdateCanvases();
            foreach (var a in _frameStart.ToList()) Guard(a);
            RunStarts();
            // FixedUpdate runs once per fixedDeltaTime of game time, as many times as the frame's time holds.
            for (_fixedTime += Time.deltaTime; _fixedTime >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0; _fixedTime -= Time.fixedDeltaTime)
                Dispatch("FixedUpdate");
            Dispatch("Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (var a in _updaters.ToList()) Guard(a);
            RunStarts();
            Dispatch("LateUpdate");
            RunCoroutines(true);
            // Objects destroyed earlier in the frame go only now, after the end-of-frame
            // coroutines, which still see them alive; Unity destroys them after the update loop
            // and before rendering, so ahead of WaitForEndOfFrame.
            RunDestroys();
            SceneManager.ProcessPending();
            Input.EndFrame();
        }

        /// <summary>The root objects of every loaded scene, DontDestroyOnLoad ones last (the host prints these).</summary>
        public static GameObject[] RootObjects() => GameObject.Roots.OrderBy(g => g._sceneHandle < 0 ? 1 : 0).ToArray();

        /// <summary>Called after Update each frame (tween engines hook in here).</summary>
        public static void AddUpdater(Action a) { if (!_updaters.Contains(a)) _updaters.Add(a); }
        /// <summary>Called at the start of each frame, before Start and Update (input modules hook in here).</summary>
        public static void AddFrameStart(Action a) { if (!_frameStart.Contains(a)) _frameStart.Add(a); }
        /// <summary>Called by Reset (stand-ins clear their static state here).</summary>
        public static void AddResetter(Action a) { if (!_resetters.Contains(a)) _resetters.Add(a); }

        /// <summary>Wipes every object, scene, timer and queued input: a fresh player (tests use it).</summary>
        public static void Reset()
        {
            foreach (var r in GameObject.Roots.ToList()) { try { DestroyNow(r); } catch (Exception e) { Exceptions.Add(e); } }
            GameObject.ClearAll();
            _behaviours.Clear(); _startQueue.Clear(); _coroutines.Clear(); _destroyQueue.Clear();
            _batch = null; _batchDepth = 0; _buildScene = 0; BuildingAsset = false; SuppressFill = false;
            QuitRequested = false;
            Exceptions.Clear();
            Time.Reset();
            _fixedTime = 0;
            Random.InitState(Random.DefaultSeed);
            Input.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reload();
            foreach (var r in _resetters.ToList()) r();
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- lifecycle
        internal static Component CreateComponent(Type type)
        {
            if (type.IsAbstract) throw new ArgumentException("Cannot add abstract component " + type.Name);
            return (Component)Activator.CreateInstance(type, true);
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(SuppressFill || c.gameObject._isAsset && BuildingAsset)) SerializedFill.Fill(c);
            if (!(c is MonoBehaviour mb)) return;
            _behaviours.Add(mb);
            if (_batch != null) { _batch.Add(mb); return; }
            if (c.gameObject.activeInHierarchy) Activate(mb);
        }

        /// <summary>Creation of many objects at once (scene load, Instantiate, views): Awake runs after all exist.</summary>
        internal static void BeginBatch() { if (_batchDepth++ == 0) _batch = new List<MonoBehaviour>(); }
        internal static void EndBatch()
        {
            if (--_batchDepth > 0) return;
            var list = _batch; _batch = null;
            foreach (var mb in list) if (Object.Alive(mb) && mb.gameObject.activeInHierarchy) Activate(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb._awoken)
            {
                mb._awoken = true;
                Call(mb, "Awake");
                if (!Object.Alive(mb) || !mb.gameObject.activeInHierarchy) return;
            }
            if (mb.enabled && !mb._onEnableCalled)
            {
                mb._onEnableCalled = true;
                Call(mb, "OnEnable");
                if (!mb._started && !mb._startQueued) { mb._startQueued = true; _startQueue.Add(mb); }
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            foreach (var c in mb._coroutines.ToList()) c.Stop();
            if (mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (_batch != null && _batch.Contains(mb)) return;
            if (!mb._awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Activate(mb);
            else if (mb._onEnableCalled) { mb._onEnableCalled = false; Call(mb, "OnDisable"); }
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            foreach (var g in Affected(go).ToList())
            {
                foreach (var mb in g.ComponentList.OfType<MonoBehaviour>().ToList())
                {
                    if (!Object.Alive(mb)) continue;
                    if (now)
                    {
                        if (_batch != null && _batch.Contains(mb)) continue;
                        if (g.activeInHierarchy) Activate(mb);
                    }
                    else if (!g.activeInHierarchy) Deactivate(mb);
                }
            }
        }

        // The object and the descendants whose own active flag lets a change of its state reach them.
        static IEnumerable<GameObject> Affected(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.Children.ToList())
                if (c.gameObject.activeSelf)
                    foreach (var g in Affected(c.gameObject)) yield return g;
        }

        static void RunStarts()
        {
            while (_startQueue.Count > 0)
            {
                var list = _startQueue.ToList();
                _startQueue.Clear();
                foreach (var mb in list)
                {
                    mb._startQueued = false;
                    if (!Object.Alive(mb) || mb._started || !mb.isActiveAndEnabled) continue;
                    mb._started = true;
                    var m = Messages.FindMethod(mb.GetType(), "Start", 0);
                    if (m == null) continue;
                    try
                    {
                        var r = m.Invoke(mb, null);
                        if (r is IEnumerator ie && mb.gameObject.activeInHierarchy) StartCoroutine(mb, ie, "Start");
                    }
                    catch (Exception e) { Report(e); }
                }
            }
        }

        static void Dispatch(string message)
        {
            foreach (var mb in _behaviours.ToList())
            {
                if (!Object.Alive(mb)) { _behaviours.Remove(mb); continue; }
                if (!mb._started || !mb.isActiveAndEnabled) continue;
                Call(mb, message);
            }
        }

        internal static void Call(MonoBehaviour mb, string message)
        {
            var m = Messages.FindMethod(mb.GetType(), message, 0);
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, null);
                // Every message but Update that returns an enumerator becomes a coroutine here, so
                // FixedUpdate and LateUpdate would run as one; Unity refuses those as coroutines,
                // as it does Update.
                if (r is IEnumerator ie && message != "Update" && mb.gameObject.activeInHierarchy) StartCoroutine(mb, ie, message);
            }
            catch (Exception e) { Report(e); }
        }

        // ---- Invoke by name
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            mb._invokes.Add(new InvokeEntry { Method = method, Due = Time.time + time, Repeat = repeat, AddedFrame = Time.frameCount });
        }

        static void RunInvokes()
        {
            foreach (var mb in _behaviours.ToList())
            {
                if (mb._invokes.Count == 0 || !Object.Alive(mb) || !mb.gameObject.activeInHierarchy) continue;
                foreach (var inv in mb._invokes.ToList())
                {
                    if (inv.Due > Time.time + 1e-5f) continue;
                    if (!mb._invokes.Contains(inv)) continue;
                    if (inv.Repeat > 0) inv.Due += inv.Repeat; else mb._invokes.Remove(inv);
                    var m = Messages.FindMethod(mb.GetType(), inv.Method, 0);
                    if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + inv.Method + " couldn't be called."); continue; }
                    try { m.Invoke(mb, null); } catch (Exception e) { Report(e); }
                    if (!Object.Alive(mb)) break;
                }
            }
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine(owner, routine, methodName);
            owner._coroutines.Add(c);
            _coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void CoroutineEnded(Coroutine c)
        {
            c.Owner?._coroutines.Remove(c);
            _coroutines.Remove(c);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in _coroutines.ToList())
            {
                if (c.Done) continue;
                if (!Object.Alive(c.Owner)) { c.Stop(); continue; }
                if (c.Ready(endOfFrame)) c.Step();
            }
        }

        // ---- destroy
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (_destroyQueue.Any(d => ReferenceEquals(d.obj, obj))) return;
            _destroyQueue.Add((obj, Time.time + t));
        }

        static void RunDestroys()
        {
            foreach (var d in _destroyQueue.ToList())
            {
                if (d.due > Time.time + 1e-5f) continue;
                _destroyQueue.Remove(d);
                if (Object.Alive(d.obj)) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var all = go.SelfAndDescendants().ToList();
                foreach (var g in all)
                    foreach (var mb in g.ComponentList.OfType<MonoBehaviour>().ToList())
                        DestroyBehaviour(mb);
                go.transform._parent?.Children.Remove(go.transform);
                GameObject.RootsChanged(go, false);
                foreach (var g in all)
                {
                    foreach (var c in g.ComponentList) c._destroyed = true;
                    g._destroyed = true;
                }
            }
            else if (obj is Transform t) Debug.LogError("Destroying the transform component is not permitted: " + t.name);
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) DestroyBehaviour(mb);
                c.gameObject?.RemoveComponent(c);
                c._destroyed = true;
            }
            else obj._destroyed = true;
        }

        static void DestroyBehaviour(MonoBehaviour mb)
        {
            if (mb._destroyed) return;
            foreach (var c in mb._coroutines.ToList()) c.Stop();
            mb._invokes.Clear();
            if (mb._onEnableCalled) { mb._onEnableCalled = false; Call(mb, "OnDisable"); }
            if (mb._awoken) Call(mb, "OnDestroy");
            mb._destroyed = true;
            _behaviours.Remove(mb);
        }

        internal static void QuitNow()
        {
            foreach (var mb in _behaviours.ToList()) if (Object.Alive(mb)) Call(mb, "OnApplicationQuit");
            // Unity follows OnApplicationQuit with OnDisable and OnDestroy as it shuts down; here
            // only the flag goes up and every object stays alive.
            QuitRequested = true;
        }
    }

    /// <summary>Methods found by name on a behaviour's type, private ones and base classes' too, as Unity does.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> _cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (_cache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            _cache[key] = m;
            return m;
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool any = false;
            foreach (var mb in go.ComponentList.OfType<MonoBehaviour>().ToList())
            {
                if (!Object.Alive(mb)) continue;
                var m = FindMethod(mb.GetType(), name, 1);
                object[] args = null;
                if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value))) args = new[] { value };
                else m = FindMethod(mb.GetType(), name, 0);
                if (m == null) continue;
                any = true;
                try
                {
                    var r = m.Invoke(mb, args);
                    if (r is IEnumerator ie) EngineLoop.StartCoroutine(mb, ie, name);
                }
                catch (Exception e) { EngineLoop.Report(e); }
            }
            return any;
        }
    }
}
