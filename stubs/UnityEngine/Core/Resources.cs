// Stand-in for UnityEngine.Resources (plain headless engine replacement). Reads the Resources folder
// beside the program (src/Resources, copied to the output): text assets from .xml .txt .tmx .json
// .bytes files, a ScriptableObject from a .json file of its fields, a GameObject (a prefab) from a
// JSON view; sprites, textures, audio and materials are blank placeholders named after the path.
// A missing text asset or view gives null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// .tmx counts as text here, though Unity's importer makes no text asset of it. Unity's
        /// other text extensions, such as .csv, .html or .yaml, are not read.
        /// </summary>
        static readonly string[] TextExtensions = { ".xml", ".txt", ".tmx", ".json", ".bytes" };
        static readonly Dictionary<(string, Type), Object> _cache = new Dictionary<(string, Type), Object>();

        /// <summary>The folder read (the program's Resources folder unless set).</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        static string FindFile(string path, params string[] exts)
        {
            foreach (var e in exts)
            {
                var f = Path.Combine(Root, path + e);
                if (File.Exists(f)) return f;
            }
            var dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => exts.Contains(Path.GetExtension(f).ToLowerInvariant())
                && string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }

        static bool IsView(string file)
        {
            if (!file.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) return false;
            try { return JToken.Parse(File.ReadAllText(file)) is JObject o && (o["components"] != null || o["children"] != null); }
            catch { return false; }
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            var key = (path, type);
            if (_cache.TryGetValue(key, out var cached) && Object.Alive(cached)) return cached;
            var result = LoadUncached(path, type);
            if (result != null) _cache[key] = result;
            return result;
        }

        static Object LoadUncached(string path, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var f = FindFile(path, ".json");
                if (f == null || !IsView(f)) return null;
                var go = ViewLoader.Load(JObject.Parse(File.ReadAllText(f)), Path.GetFileName(path));
                return type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (type == typeof(TextAsset))
            {
                var f = FindFile(path, TextExtensions);
                return f == null ? null : new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var f = FindFile(path, ".json");
                if (f == null) return null;
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(f), so);
                SerializedFill.FillObject(so, null, 0);
                so.name = Path.GetFileName(path);
                return so;
            }
            if (type == typeof(Object))
            {
                var f = FindFile(path, TextExtensions);
                if (f == null) return null;
                if (IsView(f)) return Load(path, typeof(GameObject));
                return Load(path, typeof(TextAsset));
            }
            if (type.IsAbstract) return null;
            // No file is looked up for the remaining concrete types, so a path with nothing behind
            // it still gives a new placeholder named after that path. Unity's Load gives null for
            // a missing asset.
            var asset = (Object)UnitySerialization.New(type);
            asset.name = Path.GetFileName(path);
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) { var one = Load(path, type); return one == null ? new Object[0] : new[] { one }; }
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'), type))
                .Where(o => o != null).Distinct().ToArray();
        }
    }

    /// <summary>A view: a prefab's plainest form, as JSON. An object is
    /// {"name", "active", "tag", "layer", "pos":[x,y,z], "scale":[..], "rot":[euler..],
    ///  "rect": {"pos":[x,y], "size":[w,h], "anchorMin":[..], "anchorMax":[..], "pivot":[..]},
    ///  "components": [{"type": "Image", "fields": {"member": value, ...}}, "Button", ...], "children": [ ... ]}
    /// (a component without fields may be given by its type's name alone).
    /// A member's value is JSON of its type; "@a/b" names an object of the view by its path from the
    /// view's root ("@" is the root) and gives that object or its component of the member's type;
    /// "res:Path" loads a resource of the member's type. An event member (Button's onClick, an
    /// EventTrigger entry's callback) takes its persistent calls as [{"target": "@path", "type":
    /// "Component", "method": "Name"}].</summary>
    public static class ViewLoader
    {
        public static GameObject Load(JObject view, string defaultName)
        {
            bool asset = EngineLoop.BuildingAsset, suppress = EngineLoop.SuppressFill;
            EngineLoop.BuildingAsset = true; EngineLoop.SuppressFill = true;
            var pending = new List<(Component c, JObject fields)>();
            GameObject root;
            try
            {
                root = Build(view, null, defaultName, pending);
                foreach (var (c, fields) in pending) Apply(c, fields, root);
                // A member the view sets, to null too, is left as the view says.
                var given = new Dictionary<Component, HashSet<string>>();
                foreach (var (c, fields) in pending) given[c] = new HashSet<string>(fields.Properties().Select(p => p.Name));
                foreach (var go in root.SelfAndDescendants().ToList())
                    foreach (var c in go.ComponentList.ToList())
                        if (!(c is Transform)) SerializedFill.Fill(c, given.TryGetValue(c, out var set) ? set : null);
            }
            finally { EngineLoop.BuildingAsset = asset; EngineLoop.SuppressFill = suppress; }
            return root;
        }

        static Vector3 V(JToken t, Vector3 d)
        {
            if (!(t is JArray a)) return d;
            return new Vector3(a.Count > 0 ? (float)a[0] : d.x, a.Count > 1 ? (float)a[1] : d.y, a.Count > 2 ? (float)a[2] : d.z);
        }

        static GameObject Build(JObject v, Transform parent, string defaultName, List<(Component, JObject)> pending)
        {
            var name = (string)v["name"] ?? defaultName;
            var rect = v["rect"] as JObject;
            bool isRect = rect != null || parent is RectTransform;
            var go = isRect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go._isAsset = true;
            if (parent != null) go.transform.SetParent(parent, false);
            if (v["tag"] != null) go.tag = (string)v["tag"];
            if (v["layer"] != null) go.layer = (int)v["layer"];
            if (rect != null && go.transform is RectTransform rt)
            {
                rt.anchorMin = V(rect["anchorMin"], rt.anchorMin);
                rt.anchorMax = V(rect["anchorMax"], rt.anchorMax);
                rt.pivot = V(rect["pivot"], rt.pivot);
                rt.sizeDelta = V(rect["size"], rt.sizeDelta);
                rt.anchoredPosition = V(rect["pos"], Vector3.zero);
            }
            if (v["pos"] != null) go.transform.localPosition = V(v["pos"], Vector3.zero);
            if (v["scale"] != null) go.transform.localScale = V(v["scale"], Vector3.one);
            if (v["rot"] != null) go.transform.localEulerAngles = V(v["rot"], Vector3.zero);
            if (v["components"] is JArray comps)
                foreach (var entry in comps)
                {
                    var c = entry as JObject ?? new JObject { ["type"] = entry };
                    var type = FindType((string)c["type"]);
                    if (type == null) { Debug.LogError("View " + name + ": no component type " + c["type"]); continue; }
                    var comp = go.GetComponent(type) != null && (type == typeof(Transform) || type == typeof(RectTransform)) ? go.transform : go.AddComponent(type);
                    if (c["fields"] is JObject f) pending.Add((comp, f));
                }
            if (v["children"] is JArray children)
                foreach (JObject ch in children) Build(ch, go.transform, "GameObject", pending);
            if (v["active"] != null && !(bool)v["active"]) go.SetActive(false);
            return go;
        }

        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        public static Type FindType(string name)
        {
            if (name == null) return null;
            lock (_types)
            {
                if (_types.TryGetValue(name, out var t)) return t;
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(Object).Assembly ? 1 : 0))
                {
                    Type[] ts;
                    try { ts = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                    t = ts.FirstOrDefault(x => x.FullName == name) ?? ts.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
                    if (t != null) break;
                }
                return _types[name] = t;
            }
        }

        /// <summary>Sets members (fields or properties, private ones too) from JSON, resolving "@path" and "res:" references.</summary>
        public static void Apply(object target, JObject fields, GameObject root)
        {
            foreach (var p in fields.Properties())
            {
                var member = FindMember(target.GetType(), p.Name, out var memberType);
                if (member == null) { Debug.LogError("View: " + target.GetType().Name + " has no member " + p.Name); continue; }
                var value = Convert(p.Value, memberType, root);
                if (member is System.Reflection.FieldInfo fi) fi.SetValue(target, value);
                else ((System.Reflection.PropertyInfo)member).SetValue(target, value);
            }
        }

        static System.Reflection.MemberInfo FindMember(Type t, string name, out Type memberType)
        {
            const System.Reflection.BindingFlags F = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
            for (var x = t; x != null; x = x.BaseType)
            {
                var f = x.GetField(name, F);
                if (f != null) { memberType = f.FieldType; return f; }
                var p = x.GetProperty(name, F);
                if (p != null && p.CanWrite) { memberType = p.PropertyType; return p; }
            }
            memberType = null;
            return null;
        }

        static object Convert(JToken token, Type type, GameObject root)
        {
            if (token.Type == JTokenType.Null) return null;
            if (token.Type == JTokenType.String && typeof(Object).IsAssignableFrom(type))
            {
                var s = (string)token;
                if (s.StartsWith("res:")) return Resources.Load(s.Substring(4), type);
                if (s.StartsWith("@"))
                {
                    var path = s.Substring(1).TrimStart('/');
                    var t = path.Length == 0 ? root.transform : root.transform.Find(path);
                    if (t == null) { Debug.LogError("View: no object at " + s); return null; }
                    if (type == typeof(GameObject)) return t.gameObject;
                    return t.gameObject.GetComponent(type);
                }
            }
            // An event's persistent calls: [{"target": "@path", "type": "Component", "method": "Name"}, ...]
            // ("type" omitted: the object itself).
            if (token is JArray calls && typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type))
            {
                var ev = (UnityEngine.Events.UnityEventBase)Activator.CreateInstance(type);
                foreach (JObject c in calls)
                {
                    var t = (string)c["type"];
                    var target = (Object)Convert(c["target"], t == null ? typeof(GameObject) : FindType(t), root);
                    ev.AddPersistentCall(target, (string)c["method"]);
                }
                return ev;
            }
            // A plain serializable class holding such an event (EventTrigger's entries) is built member by member.
            if (token is JObject obj && !typeof(Object).IsAssignableFrom(type) && type.IsClass
                && type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .Any(f => typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType)))
            {
                var inst = Activator.CreateInstance(type, true);
                Apply(inst, obj, root);
                return inst;
            }
            if (token is JArray arr && (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = arr.Select(x => Convert(x, et, root)).ToList();
                if (type.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var l = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var i in items) l.Add(i);
                return l;
            }
            if (token is JArray va && (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color)))
            {
                var f = va.Select(x => (float)x).ToArray();
                if (type == typeof(Vector2)) return new Vector2(f[0], f[1]);
                if (type == typeof(Vector3)) return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
                return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
            }
            if (type.IsEnum && token.Type == JTokenType.String) return Enum.Parse(type, (string)token);
            return token.ToObject(type);
        }
    }
}
