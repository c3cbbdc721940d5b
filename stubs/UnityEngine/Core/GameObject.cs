// Stand-in for UnityEngine.GameObject (plain headless engine replacement): the object tree's nodes,
// their components, activation (with Awake/OnEnable/OnDisable as Unity calls them), tags, Find and
// the by-name messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        [NonSerialized] internal Transform _transform;
        [NonSerialized] bool _activeSelf = true;
        [NonSerialized] internal int _sceneHandle;
        // A prefab asset (from Resources or a view): not in any scene, gets no messages.
        [NonSerialized] internal bool _isAsset;
        static readonly List<GameObject> _roots = new List<GameObject>();

        /// <summary>
        /// Any string is taken as a tag here, while Unity throws a UnityException when a tag is set
        /// that is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here; Unity logs an error and rejects a layer outside 0
        /// to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Array.Empty<Type>()) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => t == typeof(RectTransform));
            _transform = rect ? new RectTransform() : new Transform();
            _transform.AttachTo(this);
            ComponentList.Add(_transform);
            _sceneHandle = EngineLoop.SceneForNewObjects;
            _isAsset = EngineLoop.BuildingAsset;
            _roots.Add(this);
            foreach (var t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        internal static IEnumerable<GameObject> Roots => _roots.Where(g => Alive(g) && !g._isAsset).ToList();
        internal static void RootsChanged(GameObject go, bool isRoot)
        {
            _roots.Remove(go);
            if (isRoot) _roots.Add(go);
        }
        internal static void ClearAll() => _roots.Clear();

        internal static IEnumerable<GameObject> AllLive()
        {
            foreach (var r in Roots)
                foreach (var g in r.SelfAndDescendants()) yield return g;
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in _transform.Children.ToList())
                foreach (var g in c.gameObject.SelfAndDescendants()) yield return g;
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public Scene scene => new Scene(_transform.root.gameObject._sceneHandle);

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => Alive(this) && !_isAsset && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            EngineLoop.ActivationChanged(this, was);
        }

        internal void MoveToScene(int handle)
        {
            foreach (var g in SelfAndDescendants()) g._sceneHandle = handle;
        }

        public bool CompareTag(string t) => tag == t;

        // ---- components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return _transform;
            if (type == typeof(RectTransform))
            {
                if (_transform is RectTransform r) return r;
                var rt = new RectTransform();
                _transform.ReplaceWith(rt);
                _transform = rt; ComponentList[0] = rt; rt.AttachTo(this);
                return rt;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = EngineLoop.CreateComponent(type);
            c.AttachTo(this);
            ComponentList.Add(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        internal void RemoveComponent(Component c) => ComponentList.Remove(c);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in ComponentList) if (Alive(c) && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => ComponentList.Where(c => Alive(c) && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            Collect(this, type, includeInactive, list);
            return list.ToArray();
        }
        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents(type));
            foreach (var c in go._transform.Children) Collect(c.gameObject, type, includeInactive, list);
        }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (var t = _transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent(type);
                    if (c != null) return c;
                }
            return null;
        }

        // ---- finding
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (var r in Roots.Where(r => r.activeInHierarchy && r.name == first))
                {
                    if (slash < 0) return r;
                    var t = r.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                if (name.StartsWith("/")) return null;
                foreach (var g in AllLive())
                {
                    if (!g.activeInHierarchy || g.name != first) continue;
                    if (slash < 0) return g;
                    var t = g.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return AllLive().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
        /// <summary>
        /// A tag that no object carries gives null here, whether or not it is defined; Unity throws
        /// a UnityException for a tag that is not defined and gives null only for a defined tag
        /// with no active match.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => AllLive().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        // ---- messages by name
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (var g in SelfAndDescendants().ToList()) if (g.activeInHierarchy) any |= Messages.Send(g, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
    }
}
