// Stand-in for Unity's serializer (plain headless engine replacement): which fields Unity
// serializes, the fill that stands in for prefab and scene wiring (Unity never leaves a serialized
// field null), Instantiate's deep copy, and JsonUtility (its rules, on Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    internal static class UnitySerialization
    {
        static readonly Assembly StubAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsStubType(Type t) => t.Assembly == StubAssembly;

        /// <summary>The fields Unity serializes for a type: public or [SerializeField], not [NonSerialized], of a serializable type.
        /// Stand-in engine types keep all their fields but the [NonSerialized] ones.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            lock (_fields)
            {
                if (_fields.TryGetValue(type, out var f)) return f;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var fi in t.GetFields(Flags))
                    {
                        if (fi.IsNotSerialized || fi.IsLiteral) continue;
                        // Every compiler-generated field of a user type is skipped, so an
                        // auto-property marked [field: SerializeField] is not serialized, copied
                        // or filled here. Unity does serialize such a backing field.
                        if (fi.IsDefined(typeof(CompilerGeneratedAttribute)) && !IsStubType(t)) continue;
                        if (IsStubType(t)) { if (!typeof(Delegate).IsAssignableFrom(fi.FieldType)) list.Add(fi); continue; }
                        if (fi.IsInitOnly) continue;
                        if (!(fi.IsPublic || fi.IsDefined(typeof(SerializeField)))) continue;
                        if (!IsSerializableType(fi.FieldType)) continue;
                        list.Add(fi);
                    }
                }
                return _fields[type] = list.ToArray();
            }
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // Jagged arrays such as int[][] and nested lists such as List<List<int>> pass, because
            // the element type is checked again each time. Unity does not serialize a container
            // whose elements are themselves arrays or lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            if (IsStubType(t) && t.IsValueType) return true;
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(Nullable<>))) return false;
            return t.IsSerializable || t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsPlainSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
            && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t);

        internal static object New(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    /// <summary>Unity never leaves a serialized field null: a string gets "", a collection an empty one,
    /// a [Serializable] class a new instance, and a reference to an engine object a blank placeholder
    /// (a child object named after the field carrying that component, or a blank asset). This stands
    /// in for the prefab and scene wiring that isn't shipped.</summary>
    internal static class SerializedFill
    {
        [ThreadStatic] static List<Type> _chain;

        internal static void Fill(Component c, HashSet<string> skip = null)
        {
            if (UnitySerialization.IsStubType(c.GetType())) return;
            _chain = _chain ?? new List<Type>();
            if (_chain.Count > 3 || _chain.Contains(c.GetType())) return;
            _chain.Add(c.GetType());
            try { FillObject(c, c.gameObject, 0, skip); }
            finally { _chain.RemoveAt(_chain.Count - 1); }
        }

        internal static void FillObject(object target, GameObject host, int depth, HashSet<string> skip = null)
        {
            if (depth > 6) return;
            foreach (var f in UnitySerialization.Fields(target.GetType()))
            {
                if (UnitySerialization.IsStubType(f.DeclaringType) || skip != null && skip.Contains(f.Name)) continue;
                if (f.FieldType.IsValueType) continue;
                var v = f.GetValue(target);
                if (v is Object uo ? Object.Alive(uo) : v != null)
                {
                    if (v != null && UnitySerialization.IsPlainSerializableClass(f.FieldType) && !(v is IEnumerable)) FillObject(v, host, depth + 1);
                    continue;
                }
                var nv = Blank(f.FieldType, f.Name, host, depth);
                if (nv != null) f.SetValue(target, nv);
            }
        }

        internal static object Blank(Type t, string name, GameObject host, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t)) return Placeholder(t, name, host);
            if (UnitySerialization.IsPlainSerializableClass(t))
            {
                var o = UnitySerialization.New(t);
                FillObject(o, host, depth + 1);
                return o;
            }
            return null;
        }

        /// <summary>
        /// Unity leaves an unassigned reference to an engine object null. This stub fills it
        /// instead. For a GameObject or component field it makes a child of host named after the
        /// field and gives back that child or its component. For a ScriptableObject it makes a new
        /// instance, and for any other asset type a blank object, each named after the field.
        /// </summary>
        internal static Object Placeholder(Type t, string name, GameObject host)
        {
            if (t.IsAbstract || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                if (host == null || _chain != null && _chain.Contains(t)) return null;
                bool rect = host.transform is RectTransform || t == typeof(RectTransform);
                var child = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
                child.transform.SetParent(host.transform, false);
                if (t == typeof(GameObject)) return child;
                return child.GetComponent(t) ?? child.AddComponent(t);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                var so = ScriptableObject.CreateInstance(t);
                so.name = name;
                return so;
            }
            var asset = (Object)UnitySerialization.New(t);
            asset.name = name;
            return asset;
        }
    }

    /// <summary>Instantiate: a deep copy of an object tree by Unity's serialization rules; references
    /// that point inside the original point at the copy's counterpart.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)UnitySerialization.New(original.GetType());
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            EngineLoop.BeginBatch();
            bool suppress = EngineLoop.SuppressFill, asset = EngineLoop.BuildingAsset;
            EngineLoop.SuppressFill = true; EngineLoop.BuildingAsset = false;
            GameObject root;
            try
            {
                root = CopyTree(srcGo, null, map);
                root.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Transform st) CopyFields(st, (Transform)pair.Value, map);
                if (pos.HasValue)
                {
                    if (parent != null) root.transform.SetParent(parent, false);
                    root.transform.position = pos.Value;
                    root.transform.rotation = rot ?? Quaternion.identity;
                }
                else if (parent != null) root.transform.SetParent(parent, worldStays);
                foreach (var pair in map.ToList())
                    if (pair.Value is Component c) EngineLoop.ComponentAdded(c);
            }
            finally
            {
                EngineLoop.SuppressFill = suppress; EngineLoop.BuildingAsset = asset;
                EngineLoop.EndBatch();
            }
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go.tag = src.tag; go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            if (!src.activeSelf) go.SetActive(false);
            foreach (var c in src.ComponentList.ToList())
            {
                if (c is Transform || !Object.Alive(c)) continue;
                var nc = EngineLoop.CreateComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                nc.AttachTo(go);
                go.ComponentList.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.Children.ToList()) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in UnitySerialization.Fields(src.GetType()))
            {
                if (f.IsInitOnly && !UnitySerialization.IsStubType(f.DeclaringType)) continue;
                if (f.IsInitOnly && (f.FieldType.IsGenericType || f.FieldType.IsArray)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Delegate) return null;
            if (t.IsArray)
            {
                var a = (Array)v;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map));
                return nl;
            }
            // Copies a plain serializable object by its runtime type and records it in map. A
            // derived instance therefore stays derived, and two fields that share one instance
            // still share its copy. Unity copies such fields inline by their declared type, so a
            // derived value is cut back to that type and a shared instance turns into separate
            // copies.
            if (UnitySerialization.IsSerializableType(t) && !(v is IDictionary))
            {
                if (map.TryGetValue(v, out var done)) return done;
                var n = UnitySerialization.New(t);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
    }

    public static class JsonUtility
    {
        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                if (objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string) || objectType == typeof(decimal)) return base.CreateContract(objectType);
                if (objectType.IsArray || objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(List<>)) return CreateArrayContract(objectType);
                var c = CreateObjectContract(objectType);
                c.Properties.Clear();
                foreach (var f in UnitySerialization.Fields(objectType))
                {
                    if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                    var p = new JsonProperty
                    {
                        PropertyName = f.Name, UnderlyingName = f.Name, PropertyType = f.FieldType, DeclaringType = f.DeclaringType,
                        Readable = true, Writable = true, ValueProvider = new DefaultingProvider(f),
                        ObjectCreationHandling = ObjectCreationHandling.Replace,
                    };
                    if (!c.Properties.Contains(f.Name)) c.Properties.Add(p);
                }
                if (!objectType.IsValueType && objectType.GetConstructor(Type.EmptyTypes) == null)
                    c.DefaultCreator = () => UnitySerialization.New(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }
        }

        // Writes what Unity would write for a null field: "", [], or a default instance.
        sealed class DefaultingProvider : IValueProvider
        {
            readonly FieldInfo _f;
            public DefaultingProvider(FieldInfo f) { _f = f; }
            public object GetValue(object target)
            {
                var v = _f.GetValue(target);
                if (v != null) return v;
                var t = _f.FieldType;
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
                if (UnitySerialization.IsPlainSerializableClass(t)) return UnitySerialization.New(t);
                return null;
            }
            public void SetValue(object target, object value) => _f.SetValue(target, value);
        }

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            FloatFormatHandling = FloatFormatHandling.Symbol,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var target = UnitySerialization.New(type);
            FromJsonOverwrite(json, target);
            return target;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            // Populate runs the contract's OnDeserialized callbacks, the root's included.
            JsonSerializer.Create(Settings).Populate(new System.IO.StringReader(json), objectToOverwrite);
        }
    }
}
