// Stand-in for UnityEngine.Renderer, SpriteRenderer and MeshFilter (plain headless
// engine replacement): nothing is drawn; the renderers keep their state (sprite, colour, sorting,
// materials, size).
using System;

namespace UnityEngine
{
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;
        [NonSerialized] bool[] _instanced = new bool[0];

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = string.IsNullOrEmpty(value) ? "Default" : value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        /// <summary>The material a new renderer of this kind starts with.</summary>
        internal virtual string DefaultMaterialName => "Default-Material";

        public Material sharedMaterial
        {
            get { EnsureMaterial(); return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) { m_Materials = new Material[1]; _instanced = new bool[1]; } m_Materials[0] = value; Instanced()[0] = false; }
        }

        /// <summary>As in Unity: the first read makes the renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                EnsureMaterial();
                if (m_Materials.Length == 0) return null;
                var inst = Instanced();
                if (!inst[0] && m_Materials[0] != null)
                {
                    var src = m_Materials[0];
                    m_Materials[0] = new Material(src) { name = src.name + " (Instance)" };
                    inst[0] = true;
                }
                return m_Materials[0];
            }
            set { sharedMaterial = value; Instanced()[0] = true; }
        }

        bool _madeDefault;
        void EnsureMaterial()
        {
            if (_madeDefault || m_Materials.Length > 0) return;
            _madeDefault = true;
            m_Materials = new[] { new Material(Shader.Find(DefaultMaterialName)) { name = DefaultMaterialName } };
            _instanced = new bool[1];
        }

        bool[] Instanced()
        {
            if (_instanced == null || _instanced.Length != m_Materials.Length) Array.Resize(ref _instanced, m_Materials.Length);
            return _instanced;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] SpriteDrawMode m_DrawMode;
        [SerializeField] Vector2 m_Size = Vector2.one;

        internal override string DefaultMaterialName => "Sprites-Default";

        public Sprite sprite
        {
            get => m_Sprite;
            set { m_Sprite = value; if (value != null && m_DrawMode == SpriteDrawMode.Simple) m_Size = new Vector2(value.rect.width / value.pixelsPerUnit, value.rect.height / value.pixelsPerUnit); }
        }
        public Color color { get => m_Color; set => m_Color = value; }
        /// <summary>The drawn size in local units (the sprite's own size in Simple mode).</summary>
        public Vector2 size { get => m_Size; set => m_Size = value; }
    }

    /// <summary>
    /// MeshFilter has no members in this stub. Unity's MeshFilter has mesh and sharedMesh.
    /// </summary>
    public class MeshFilter : Component
    {
    }
}
