// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Image, RawImage and Text (plain headless engine
// replacement): what they show is kept as state (colour, sprite, texture, text, fill...), nothing is
// drawn. CrossFadeColor/CrossFadeAlpha really animate the CanvasRenderer's colour over (virtual) time on
// a coroutine of the graphic, as Unity's tween runner does. Graphics with raycastTarget are what the UI
// raycast hits. Sizes for layout: an Image prefers its sprite's size, a Text a rough size of its text.
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;
        static Texture2D s_WhiteTexture;
        public static Material defaultGraphicMaterial => s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" });
        protected static Texture2D s_WhiteTexture2D => s_WhiteTexture ?? (s_WhiteTexture = new Texture2D(4, 4) { name = "white" });

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [NonSerialized] Coroutine m_Tween;

        public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    foreach (var c in t.GetComponents<Canvas>()) if (c.enabled) return c;
                return null;
            }
        }
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
        /// <summary>
        /// Always -1 in this stub. Unity returns the canvas renderer's absolute depth, which is -1
        /// only while the graphic has not been drawn.
        /// </summary>
        public int depth => -1;
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Texture mainTexture => s_WhiteTexture2D;

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// These three dirty calls do nothing in this stub, so SetAllDirty and the setters that
        /// call them only store state. Unity queues a layout, mesh or material rebuild for the next
        /// canvas update.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }

        // ---- cross fades (a coroutine on the graphic, as Unity's TweenRunner)
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            var cr = canvasRenderer;
            if (cr == null || (!useRGB && !useAlpha)) return;
            var start = cr.GetColor();
            if (m_Tween != null) { StopCoroutine(m_Tween); m_Tween = null; }
            if (start.Equals(targetColor)) return;
            int mode = useRGB && useAlpha ? 0 : useAlpha ? 1 : 2;
            if (!gameObject.activeInHierarchy) { cr.SetColor(Blend(start, targetColor, 1f, mode)); return; }
            m_Tween = StartCoroutine(Fade(cr, start, targetColor, duration, ignoreTimeScale, mode));
        }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
            => CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);

        static Color Blend(Color start, Color target, float t, int mode)
        {
            var c = Color.Lerp(start, target, t);
            if (mode == 1) { c.r = start.r; c.g = start.g; c.b = start.b; }
            else if (mode == 2) c.a = start.a;
            return c;
        }

        IEnumerator Fade(CanvasRenderer cr, Color start, Color target, float duration, bool ignoreTimeScale, int mode)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                if (cr) cr.SetColor(Blend(start, target, Mathf.Clamp01(elapsed / duration), mode));
                yield return null;
            }
            if (cr) cr.SetColor(Blend(start, target, 1f, mode));
            m_Tween = null;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] float m_PixelsPerUnitMultiplier = 1f;

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get => activeSprite; set { if (m_OverrideSprite == value) return; m_OverrideSprite = value; SetAllDirty(); } }
        Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : sprite;
        public Type type { get => m_Type; set { m_Type = value; SetVerticesDirty(); } }
        public bool preserveAspect { get => m_PreserveAspect; set { m_PreserveAspect = value; SetVerticesDirty(); } }
        public FillMethod fillMethod { get => m_FillMethod; set { if (m_FillMethod != value) { m_FillMethod = value; } } }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        /// <summary>
        /// Unlike Unity, this stub folds the multiplier into pixelsPerUnit, so SetNativeSize and
        /// the preferred sizes here divide by it too. A 100 ppu sprite on a canvas with reference
        /// 100 and multiplier 2 gives 2 here, where Unity's pixelsPerUnit stays 1.
        /// </summary>
        public float pixelsPerUnit
        {
            get
            {
                float spritePpu = activeSprite != null ? activeSprite.pixelsPerUnit : 100f;
                var c = canvas;
                float refPpu = c != null ? c.referencePixelsPerUnit : 100f;
                return spritePpu / refPpu * m_PixelsPerUnitMultiplier;
            }
        }
        public override Texture mainTexture
        {
            get
            {
                if (activeSprite != null) return activeSprite.texture;
                if (m_Material != null && m_Material.mainTexture != null) return m_Material.mainTexture;
                return s_WhiteTexture2D;
            }
        }

        public override void SetNativeSize()
        {
            var s = activeSprite;
            if (s == null) return;
            float ppu = pixelsPerUnit;
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width / ppu, s.rect.height / ppu);
            SetAllDirty();
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        /// <summary>
        /// Unity takes the sprite's border-based minimum size for Sliced and Tiled images. This
        /// stub always takes the full sprite rect, whatever the type.
        /// </summary>
        public virtual float preferredWidth => activeSprite == null ? 0f : activeSprite.rect.width / pixelsPerUnit;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float preferredHeight => activeSprite == null ? 0f : activeSprite.rect.height / pixelsPerUnit;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetAllDirty(); } }
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
        public override Texture mainTexture
        {
            get
            {
                if (m_Texture != null) return m_Texture;
                if (m_Material != null && m_Material.mainTexture != null) return m_Material.mainTexture;
                return s_WhiteTexture2D;
            }
        }
        public override void SetNativeSize()
        {
            var tex = mainTexture;
            if (tex == null) return;
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(Mathf.RoundToInt(tex.width * uvRect.width), Mathf.RoundToInt(tex.height * uvRect.height));
        }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] bool m_RichText = true;

        public virtual string text
        {
            get => m_Text;
            set
            {
                if (string.IsNullOrEmpty(value)) { if (string.IsNullOrEmpty(m_Text)) return; m_Text = ""; }
                else if (m_Text == value) return;
                else m_Text = value;
                SetVerticesDirty(); SetLayoutDirty();
            }
        }
        /// <summary>
        /// Always the white texture in this stub. Unity's Text returns its font's atlas texture, or
        /// else its material's.
        /// </summary>
        public override Texture mainTexture => s_WhiteTexture2D;

        string[] Lines => (m_RichText ? Regex.Replace(m_Text ?? "", "<[^>]*>", "") : m_Text ?? "").Split('\n');
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        /// <summary>A rough width: half the font size a character, on the longest line (no font metrics here).</summary>
        public virtual float preferredWidth => string.IsNullOrEmpty(m_Text) ? 0f : Lines.Max(l => l.Length) * m_FontSize * 0.5f;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        /// <summary>
        /// A rough height with no font metrics: the font size × 1.15, multiplied by one plus the
        /// line spacing for each line after the first. Size 14, three lines and spacing 1 give 14 ×
        /// 1.15 × 3 = 48.3. Unity measures the text with its text generator.
        /// </summary>
        public virtual float preferredHeight => string.IsNullOrEmpty(m_Text) ? 0f : m_FontSize * 1.15f * (1 + (Lines.Length - 1) * m_LineSpacing);
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
    }
}
