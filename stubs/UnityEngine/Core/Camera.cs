// Stand-in for UnityEngine.Camera and Canvas (plain headless engine replacement): camera maths
// (world, screen and viewport points, orthographic or perspective) on the fixed 1920x1080 screen,
// and a root screen-space canvas that spans the screen. Nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public sealed class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
        public static CameraCallback onPostRender;

        /// <summary>
        /// Cameras start orthographic here; a camera added in Unity starts in perspective.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        /// <summary>
        /// Both pixel sizes are the whole screen here whatever rect holds; in Unity they shrink to
        /// the camera's viewport rect.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 FromLocal(Vector3 local) => transform.position + transform.rotation * local;

        float HalfHeightAt(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var l = ToLocal(position);
            float hh = HalfHeightAt(l.z);
            if (hh == 0) hh = 1e-6f;
            return new Vector3(l.x / (hh * aspect) * 0.5f + 0.5f, l.y / hh * 0.5f + 0.5f, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeightAt(position.z);
            return FromLocal(new Vector3((position.x - 0.5f) * 2f * hh * aspect, (position.y - 0.5f) * 2f * hh, position.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
            var far = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
            // A perspective ray starts at the camera's own position here, whereas Unity starts it
            // on the near clip plane; the direction still runs through the viewport point at depth
            // one.
            return new Ray(transform.position, far - transform.position);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool pixelPerfect { get; set; }
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas { get { var c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        public static void ForceUpdateCanvases() { foreach (var c in Object.FindObjectsOfType<Canvas>()) c.Layout(); }

        /// <summary>A root screen-space canvas spans the screen: one unit a pixel (divided by scaleFactor),
        /// at the screen's centre, or on the camera's plane for a camera canvas.</summary>
        internal void Layout()
        {
            if (renderMode == RenderMode.WorldSpace || !isRootCanvas || !(transform is RectTransform rt)) return;
            float s = scaleFactor <= 0 ? 1 : scaleFactor;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            var cam = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
            if (cam == null)
            {
                rt.localRotation = Quaternion.identity;
                rt.localScale = new Vector3(s, s, s);
                rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            }
            else
            {
                float unit = 2f * (cam.orthographic ? cam.orthographicSize : Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad) * planeDistance) / Screen.height * s;
                rt.localRotation = cam.transform.rotation;
                rt.localScale = new Vector3(unit, unit, unit);
                rt.position = cam.transform.position + cam.transform.forward * planeDistance;
            }
        }

        /// <summary>Where an object inside this canvas stands on the screen, in pixels.</summary>
        public Vector2 ToScreen(Vector3 world)
        {
            var root = rootCanvas;
            var cam = root.renderMode == RenderMode.ScreenSpaceCamera ? root.worldCamera : root.renderMode == RenderMode.WorldSpace ? (root.worldCamera ?? Camera.main) : null;
            return cam == null ? (Vector2)world : (Vector2)cam.WorldToScreenPoint(world);
        }
    }
}
