// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer and MeshFilter (plain headless
// engine replacement): nothing is drawn; the renderers keep their state (sprite, colour, sorting,
// materials, flips, size) and answer bounds from the sprite and the transform in world space.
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
        public bool isVisible => m_Enabled && Alive(this) && gameObject != null && gameObject.activeInHierarchy;
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = string.IsNullOrEmpty(value) ? "Default" : value; }
        /// <summary>0 for the "Default" layer, else a fixed id made from the layer's name.</summary>
        public int sortingLayerID { get => m_SortingLayerName == "Default" ? 0 : Animator.StringToHash(m_SortingLayerName); set { if (value == 0) m_SortingLayerName = "Default"; } }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public bool receiveShadows { get; set; }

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

        public Material[] sharedMaterials
        {
            get { EnsureMaterial(); return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = new bool[m_Materials.Length]; }
        }

        public Material[] materials
        {
            get
            {
                EnsureMaterial();
                var inst = Instanced();
                for (int i = 0; i < m_Materials.Length; i++)
                    if (!inst[i] && m_Materials[i] != null) { m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" }; inst[i] = true; }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; for (int i = 0; i < _instanced.Length; i++) _instanced[i] = true; }
        }

        /// <summary>The world-space box the renderer covers (a point at the object's position when it shows nothing).</summary>
        public virtual Bounds bounds => new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);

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

        /// <summary>World bounds of a local box, through the transform (scale, rotation, position).</summary>
        internal Bounds WorldBounds(Bounds local)
        {
            if (transform == null) return local;
            Vector3 min = local.min, max = local.max;
            var b = new Bounds(transform.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            return b;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX, m_FlipY;
        [SerializeField] SpriteDrawMode m_DrawMode;
        [SerializeField] Vector2 m_Size = Vector2.one;

        internal override string DefaultMaterialName => "Sprites-Default";

        public Sprite sprite
        {
            get => m_Sprite;
            set { m_Sprite = value; if (value != null && m_DrawMode == SpriteDrawMode.Simple) m_Size = new Vector2(value.rect.width / value.pixelsPerUnit, value.rect.height / value.pixelsPerUnit); }
        }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
        public bool flipY { get => m_FlipY; set => m_FlipY = value; }
        public SpriteDrawMode drawMode { get => m_DrawMode; set => m_DrawMode = value; }
        /// <summary>The drawn size in local units (the sprite's own size in Simple mode).</summary>
        public Vector2 size { get => m_Size; set => m_Size = value; }

        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return base.bounds;
                var local = m_Sprite.bounds;
                if (m_DrawMode != SpriteDrawMode.Simple) local = new Bounds(Vector3.zero, new Vector3(m_Size.x, m_Size.y, local.size.z));
                if (m_FlipX) local.center = new Vector3(-local.center.x, local.center.y, local.center.z);
                if (m_FlipY) local.center = new Vector3(local.center.x, -local.center.y, local.center.z);
                return WorldBounds(local);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                var mf = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
                var mesh = mf != null ? mf.sharedMesh : null;
                if (mesh == null || mesh.vertices.Length == 0) return base.bounds;
                var local = new Bounds(mesh.vertices[0], Vector3.zero);
                foreach (var v in mesh.vertices) local.Encapsulate(v);
                return WorldBounds(local);
            }
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        [NonSerialized] bool _instanced;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; _instanced = false; } }

        /// <summary>As in Unity: the first read makes the filter its own copy of the shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh { name = "" }; _instanced = true; }
                else if (!_instanced)
                {
                    var s = m_Mesh;
                    m_Mesh = new Mesh { name = s.name + " Instance", vertices = (Vector3[])s.vertices.Clone(), triangles = (int[])s.triangles.Clone(), uv = (Vector2[])s.uv.Clone(), colors = (Color[])s.colors.Clone() };
                    _instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; _instanced = true; }
        }
    }
}
