// Stand-in for UnityEngine.CanvasGroup, CanvasRenderer, RectTransformUtility, TextAnchor and RectOffset
// (plain headless engine replacement): group alpha/interactable/raycast blocking as state the UI
// raycast and Selectables honour, the renderer's colour/alpha (what CrossFade* animates), and the
// screen<->rect maths. A rect under a Canvas is mapped through that canvas (its own camera, or none
// for an overlay canvas), whatever camera the caller passes; a rect outside any canvas uses the camera given.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    [System.Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset() { }
        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;
        public override string ToString() => $"RectOffset (l:{left} r:{right} t:{top} b:{bottom})";
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }
    }

    public sealed class CanvasRenderer : Component
    {
        [SerializeField] Color m_Color = Color.white;
        public void SetColor(Color color) => m_Color = color;
        public Color GetColor() => m_Color;
        public void SetAlpha(float alpha) => m_Color.a = alpha;
        public float GetAlpha() => m_Color.a;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Unity's RectTransformUtility maps the point with the camera argument exactly as given.
        /// This helper replaces that argument for any rect that lies under a canvas.
        /// </summary>
        static Camera CanvasCamera(RectTransform rect, Camera cam)
        {
            var canvas = UIInput.CanvasOf(rect);
            if (canvas == null) return cam;
            var root = canvas.rootCanvas;
            switch (root.renderMode)
            {
                case RenderMode.ScreenSpaceOverlay: return null;
                case RenderMode.ScreenSpaceCamera: return root.worldCamera;
                default: return root.worldCamera != null ? root.worldCamera : Camera.main;
            }
        }

        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
            => cam != null ? cam.ScreenPointToRay(screenPos) : new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null) return false;
            var ray = ScreenPointToRay(CanvasCamera(rect, cam), screenPoint);
            var n = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, n);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            // Unity's plane raycast reports false when the plane lies behind the ray origin. Here
            // a negative t is still accepted, so the method returns true with a point behind the
            // camera.
            float t = Vector3.Dot(rect.position - ray.origin, n) / denom;
            worldPoint = ray.origin + ray.direction * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }
}
