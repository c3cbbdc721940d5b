// Stand-in for Unity's asset types (plain headless engine replacement): blank sprites, textures,
// audio clips, materials and friends named after their path or field, text assets, and
// ScriptableObject.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string _text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _text = text ?? ""; }
        internal TextAsset(byte[] bytes) { _text = Encoding.UTF8.GetString(bytes); }
        public string text => _text;
        public override string ToString() => _text;
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)UnitySerialization.New(type);
            SerializedFill.FillObject(so, null, 0);
            var awake = type.GetMethod("Awake", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            var enable = type.GetMethod("OnEnable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try { awake?.Invoke(so, null); enable?.Invoke(so, null); } catch (Exception e) { EngineLoop.Report(e); }
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public class Texture : Object
    {
        [SerializeField] int m_Width = 4, m_Height = 4;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() : this(4, 4) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect = new Rect(0, 0, 100, 100);
        [SerializeField] Vector2 m_Pivot = new Vector2(50, 50);
        [SerializeField] float m_PixelsPerUnit = 100f;

        public Texture2D texture => m_Texture ?? (m_Texture = new Texture2D((int)m_Rect.width, (int)m_Rect.height) { name = name });
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_PixelsPerUnit;
        public Bounds bounds => new Bounds(new Vector3((m_Rect.width / 2 - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height / 2 - m_Pivot.y) / m_PixelsPerUnit, 0), new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0.2f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_PixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip reports a length of one second here, whereas Unity gives the clip's real
        /// duration in seconds.
        /// </summary>
        public float length => 1f;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a fresh shader carrying that name here, even a name no shader has; Unity
        /// returns null when it finds no shader by that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { if (source != null) { shader = source.shader; foreach (var kv in source._props) _props[kv.Key] = kv.Value; name = source.name; } }
        internal Material() { }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        T Get<T>(string n, T d) => _props.TryGetValue(n, out var v) && v is T t ? t : d;
        public void SetFloat(string n, float v) => _props[n] = v;
        public float GetFloat(string n) => Get(n, 0f);
        public void SetColor(string n, Color v) => _props[n] = v;
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetTexture(string n, Texture v) => _props[n] = v;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTextureOffset(string n, Vector2 v) => _props[n + "_ST_offset"] = v;
    }

    public class Mesh : Object
    {
    }

    /// <summary>
    /// Every animation clip is one second long here, whereas Unity reports the clip's real length
    /// in seconds.
    /// </summary>
    public class AnimationClip : Object { public float length => 1f; }
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; }
}
