// Stand-in for UnityEngine.UI.Mask, RectMask2D, BaseMeshEffect,
// VertexHelper and UIVertex (plain headless engine replacement): masks clip the UI raycast to their rect
// (nothing is drawn); the mesh effects and VertexHelper work on vertex lists as in Unity, though the
// stand-in never builds meshes on its own.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public VertexHelper() { }

        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public void Dispose() => Clear();
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int start = m_Verts.Count;
            m_Verts.AddRange(verts);
            for (int i = 0; i < verts.Count; i++) m_Indices.Add(start + i);
        }
        /// <summary>The triangles as a flat vertex list, three a triangle.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices) stream.Add(m_Verts[i]);
        }
    }

    [ExecuteAlways]
    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();
        protected override void OnEnable() { base.OnEnable(); var g = graphic; if (g != null) g.SetVerticesDirty(); }
        protected override void OnDisable() { var g = graphic; if (g != null) g.SetVerticesDirty(); base.OnDisable(); }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    [DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        public Graphic graphic => GetComponent<Graphic>();
        public virtual bool MaskEnabled() => IsActive() && graphic != null;
    }

    [DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
    }
}
