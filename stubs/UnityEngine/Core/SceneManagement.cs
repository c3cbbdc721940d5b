// Stand-in for UnityEngine.SceneManagement (plain headless engine replacement). A scene is what the
// host registered for its name (the build list, in order): a builder that creates its root objects.
// Loads happen at the end of the frame, as in Unity; async loads honour allowSceneActivation.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int _handle;
        internal Scene(int handle) { _handle = handle; }
        public int handle => _handle;
        internal SceneManager.Loaded Info => SceneManager.Find(_handle);
        public string name => _handle == SceneManager.DontDestroyHandle ? "DontDestroyOnLoad" : Info?.Name;
        public int buildIndex => Info?.BuildIndex ?? -1;
        public bool isLoaded => Info != null || _handle == SceneManager.DontDestroyHandle;
        /// <summary>
        /// isLoaded and IsValid() give the same answer here, and both are false until
        /// ProcessPending has built the scene. In Unity, IsValid() is already true for a scene that
        /// is still loading, and only isLoaded waits for the load to finish.
        /// </summary>
        public bool IsValid() => isLoaded;
        public GameObject[] GetRootGameObjects() { int h = _handle; return GameObject.Roots.Where(g => g._sceneHandle == h).ToArray(); }
        public bool Equals(Scene other) => _handle == other._handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => _handle;
    }

    public static class SceneManager
    {
        internal sealed class Loaded { public int Handle; public string Name; public int BuildIndex; }
        sealed class Pending { public int BuildIndex; public LoadSceneMode Mode; public AsyncOperation Op; public int Frame; }

        internal const int DontDestroyHandle = -1;
        internal static int DontDestroyScene => DontDestroyHandle;
        static readonly List<(string name, Action build)> _build = new List<(string, Action)>();
        static readonly List<Loaded> _loaded = new List<Loaded>();
        static readonly List<Pending> _pending = new List<Pending>();
        static int _nextHandle = 1;
        static int _active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>The host's build list: a scene's name and what creates its root objects.</summary>
        public static void AddToBuild(string name, Action build) => _build.Add((name, build));
        public static void ClearBuild() => _build.Clear();

        internal static int ActiveHandle
        {
            get
            {
                if (_active == 0)
                {
                    // Objects made before any scene loads live in an untitled scene, as in a test.
                    var l = new Loaded { Handle = _nextHandle++, Name = "Untitled", BuildIndex = -1 };
                    _loaded.Add(l);
                    _active = l.Handle;
                }
                return _active;
            }
        }
        internal static Loaded Find(int handle) => _loaded.FirstOrDefault(l => l.Handle == handle);

        public static Scene GetActiveScene() => new Scene(ActiveHandle);
        public static Scene GetSceneByName(string name) => new Scene(_loaded.FirstOrDefault(l => l.Name == name)?.Handle ?? 0);

        static int IndexOf(string name)
        {
            int i = _build.FindIndex(b => b.name == name || name.EndsWith("/" + b.name) || name == "Assets/Scenes/" + b.name + ".unity");
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(sceneBuildIndex, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(IndexOf(sceneName), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(IndexOf(sceneName), mode);

        static AsyncOperation Queue(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= _build.Count) throw new ArgumentException("Scene with build index " + index + " couldn't be loaded");
            var p = new Pending { BuildIndex = index, Mode = mode, Op = new AsyncOperation(), Frame = Time.frameCount };
            _pending.Add(p);
            return p.Op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            if (!scene.IsValid()) return null;
            // This stub unloads in the same call: it destroys the roots, raises sceneUnloaded and
            // completes the operation before returning. Unity spreads that work over later frames.
            // The stub also unloads the last loaded scene and leaves no active scene, which Unity
            // refuses to do.
            Unload(Find(scene.handle));
            if (_active == scene.handle) _active = _loaded.FirstOrDefault()?.Handle ?? 0;
            op.Complete();
            return op;
        }

        static void Unload(Loaded l)
        {
            if (l == null) return;
            foreach (var r in new Scene(l.Handle).GetRootGameObjects()) EngineLoop.DestroyNow(r);
            _loaded.Remove(l);
            sceneUnloaded?.Invoke(new Scene(l.Handle));
        }

        // Runs at the end of each frame: loads whose operation may activate, one frame after the request.
        internal static void ProcessPending()
        {
            foreach (var p in _pending.ToList())
            {
                if (p.Op.allowSceneActivation == false) { p.Op._progress = 0.9f; continue; }
                _pending.Remove(p);
                Load(p.BuildIndex, p.Mode);
                p.Op.Complete();
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            var (name, build) = _build[index];
            if (mode == LoadSceneMode.Single)
                foreach (var l in _loaded.ToList()) Unload(l);
            var info = new Loaded { Handle = _nextHandle++, Name = name, BuildIndex = index };
            _loaded.Add(info);
            var scene = new Scene(info.Handle);
            if (mode == LoadSceneMode.Single) { var old = new Scene(_active); _active = info.Handle; activeSceneChanged?.Invoke(old, scene); }
            EngineLoop._buildScene = info.Handle;
            EngineLoop.BeginBatch();
            try { build(); Canvas.ForceUpdateCanvases(); }
            catch (Exception e) { EngineLoop.Report(e); }
            finally { EngineLoop._buildScene = 0; EngineLoop.EndBatch(); }
            if (mode == LoadSceneMode.Single) Time.LevelLoaded();
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void Reset()
        {
            _loaded.Clear(); _pending.Clear(); _active = 0;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}
