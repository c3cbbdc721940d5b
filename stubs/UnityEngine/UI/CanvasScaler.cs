// Stand-in for UnityEngine.UI.CanvasScaler and GraphicRaycaster (plain headless engine replacement):
// the scaler really sets its root canvas's scaleFactor from the 1920x1080 screen (constant pixel size,
// scale with screen size by match/expand/shrink, or physical size at 96 dpi); the raycaster is only
// a marker (UIInput does the UI raycast).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas)), DisallowMultipleComponent, ExecuteAlways]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public enum Unit { Centimeters = 0, Millimeters = 1, Inches = 2, Points = 3, Picas = 4 }

        [SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected float m_ReferencePixelsPerUnit = 100;
        [SerializeField] protected float m_ScaleFactor = 1;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] protected float m_MatchWidthOrHeight = 0;
        [SerializeField] protected Unit m_PhysicalUnit = Unit.Points;
        [SerializeField] protected float m_FallbackScreenDPI = 96;

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set { m_UiScaleMode = value; Handle(); } }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set { m_ReferenceResolution = value; Handle(); } }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set { m_MatchWidthOrHeight = value; Handle(); } }

        protected override void OnEnable() { base.OnEnable(); Handle(); }
        protected virtual void Update() => Handle();

        protected virtual void Handle()
        {
            if (gameObject == null || !isActiveAndEnabled) return;
            var canvas = GetComponent<Canvas>();
            // Unity does not skip a world-space root canvas. It sets that canvas's scale factor
            // and reference pixels per unit from its dynamic pixels per unit, but this stub leaves
            // such a canvas unchanged.
            if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace) return;
            float scale = 1f;
            var screen = new Vector2(Screen.width, Screen.height);
            switch (m_UiScaleMode)
            {
                case ScaleMode.ConstantPixelSize: scale = m_ScaleFactor; break;
                case ScaleMode.ScaleWithScreenSize:
                    if (m_ReferenceResolution.x <= 0 || m_ReferenceResolution.y <= 0) break;
                    if (m_ScreenMatchMode == ScreenMatchMode.MatchWidthOrHeight)
                    {
                        float logW = Mathf.Log(screen.x / m_ReferenceResolution.x, 2), logH = Mathf.Log(screen.y / m_ReferenceResolution.y, 2);
                        scale = Mathf.Pow(2, Mathf.Lerp(logW, logH, m_MatchWidthOrHeight));
                    }
                    else if (m_ScreenMatchMode == ScreenMatchMode.Expand)
                        scale = Mathf.Min(screen.x / m_ReferenceResolution.x, screen.y / m_ReferenceResolution.y);
                    else
                        scale = Mathf.Max(screen.x / m_ReferenceResolution.x, screen.y / m_ReferenceResolution.y);
                    break;
                case ScaleMode.ConstantPhysicalSize:
                    float perInch = m_PhysicalUnit == Unit.Centimeters ? 2.54f : m_PhysicalUnit == Unit.Millimeters ? 25.4f : m_PhysicalUnit == Unit.Inches ? 1 : m_PhysicalUnit == Unit.Points ? 72 : 6;
                    // Unity uses Screen.dpi and falls back to this value only when that reads
                    // zero, but this stub always uses the fallback. Unity also scales
                    // referencePixelsPerUnit by the target DPI over the default sprite DPI in this
                    // mode, while here it is set unscaled.
                    scale = m_FallbackScreenDPI / perInch;
                    break;
            }
            bool changed = canvas.scaleFactor != scale;
            canvas.scaleFactor = scale;
            canvas.referencePixelsPerUnit = m_ReferencePixelsPerUnit;
            if (changed) canvas.Layout();
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
    }
}
