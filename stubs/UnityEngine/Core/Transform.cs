// Stand-in for UnityEngine.Transform and RectTransform (plain headless engine replacement): the
// hierarchy, local and world position/rotation/scale, and the RectTransform anchor maths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    /// <summary>
    /// Only part of Unity's Transform API is here: members such as right, up, Translate and LookAt
    /// are absent, so code that calls them does not compile against this stub.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> Children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        public bool hasChanged { get; set; } = true;

        internal void ReplaceWith(Transform other)
        {
            other._parent = _parent;
            other.Children.AddRange(Children);
            foreach (var c in Children) c._parent = other;
            if (_parent != null) _parent.Children[_parent.Children.IndexOf(this)] = other;
            other.m_LocalPosition = m_LocalPosition; other.m_LocalRotation = m_LocalRotation; other.m_LocalScale = m_LocalScale;
            _destroyed = true;
        }

        // ---- local values
        public virtual Vector3 localPosition { get => m_LocalPosition; set { m_LocalPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get => m_LocalRotation; set { m_LocalRotation = value; hasChanged = true; } }
        public Vector3 localScale { get => m_LocalScale; set { m_LocalScale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(localPosition, m_LocalRotation, m_LocalScale);
                return _parent == null ? m : _parent.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        // ---- world values
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? m_LocalRotation : _parent.rotation * m_LocalRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Multiplies the scales component by component and ignores rotation. Under a rotated
        /// parent with non-uniform scale this can differ from Unity, which derives lossyScale from
        /// the world rotation-and-scale matrix.
        /// </summary>
        public Vector3 lossyScale => _parent == null ? m_LocalScale : Vector3.Scale(_parent.lossyScale, m_LocalScale);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Rotate(Vector3 euler, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(euler);
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            var q = Quaternion.AngleAxis(angle, relativeTo == Space.Self ? TransformDirection(axis) : axis);
            rotation = q * rotation;
        }

        // ---- hierarchy
        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => Children.Count;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent is object && !Alive(newParent)) newParent = null;
            if (ReferenceEquals(newParent, _parent)) return;
            for (var t = newParent; t != null; t = t._parent) if (t == this) return;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            _parent?.Children.Remove(this);
            _parent = newParent;
            if (newParent != null)
            {
                newParent.Children.Add(this);
                gameObject.MoveToScene(newParent.gameObject._sceneHandle);
                gameObject._isAsset = newParent.gameObject._isAsset;
                foreach (var g in gameObject.SelfAndDescendants()) g._isAsset = newParent.gameObject._isAsset;
            }
            GameObject.RootsChanged(gameObject, newParent == null);
            if (worldPositionStays)
            {
                rotation = wr;
                var ps = newParent == null ? Vector3.one : newParent.lossyScale;
                m_LocalScale = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
                position = wp;
            }
            hasChanged = true;
            EngineLoop.ActivationChanged(gameObject, wasActive);
        }

        public Transform GetChild(int index) => Children[index];
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.Children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent.Children.Remove(this);
            _parent.Children.Insert(Mathf.Clamp(index, 0, _parent.Children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void DetachChildren() { foreach (var c in Children.ToList()) c.SetParent(null, true); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t._parent) if (t == p) return true; return false; }

        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform cur = this;
            if (n.StartsWith("/"))
            {
                // An absolute path starts at a root object, this hierarchy's own first.
                var parts = n.Substring(1).Split(new[] { '/' }, 2);
                cur = root.gameObject.name == parts[0] ? root
                    : GameObject.Roots.Where(g => g.name == parts[0]).Select(g => g.transform).FirstOrDefault();
                if (cur == null) return null;
                n = parts.Length > 1 ? parts[1] : "";
            }
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                cur = part == ".." ? cur._parent : cur.Children.FirstOrDefault(c => Alive(c) && c.gameObject.name == part);
                if (cur == null) return null;
            }
            return cur;
        }

        public IEnumerator GetEnumerator() => Children.Where(Alive).ToList().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchoredPosition;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        RectTransform ParentRect => _parent as RectTransform;

        // The point in the parent's local space that anchoredPosition is measured from.
        Vector2 AnchorReference
        {
            get
            {
                var p = ParentRect;
                if (p == null) return Vector2.zero;
                var pr = p.rect;
                var a = new Vector2(Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
                return new Vector2(pr.x + a.x * pr.width, pr.y + a.y * pr.height);
            }
        }

        public override Vector3 localPosition
        {
            get { var r = AnchorReference; return new Vector3(m_AnchoredPosition.x + r.x, m_AnchoredPosition.y + r.y, m_LocalPosition.z); }
            set { var r = AnchorReference; m_AnchoredPosition = new Vector2(value.x - r.x, value.y - r.y); m_LocalPosition = value; hasChanged = true; }
        }

        public Vector2 anchoredPosition { get => m_AnchoredPosition; set { m_AnchoredPosition = value; hasChanged = true; } }
        public Vector3 anchoredPosition3D
        {
            get => new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z);
            set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; hasChanged = true; }
        }
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set { var o = value - offsetMin; m_SizeDelta -= o; m_AnchoredPosition += Vector2.Scale(o, Vector2.one - m_Pivot); }
        }
        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set { var o = value - offsetMax; m_SizeDelta += o; m_AnchoredPosition += Vector2.Scale(o, m_Pivot); }
        }

        public Rect rect
        {
            get
            {
                var size = m_SizeDelta;
                var p = ParentRect;
                if (p != null)
                {
                    var ps = p.rect.size;
                    size += Vector2.Scale(m_AnchorMax - m_AnchorMin, ps);
                }
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var p = ParentRect;
            float ps = p == null ? 0 : (axis == Axis.Horizontal ? p.rect.width : p.rect.height);
            int i = (int)axis;
            var sd = m_SizeDelta;
            sd[i] = size - ps * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = sd;
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }
}
