// Stand-in for TextMesh Pro's TMP_Text, TextMeshProUGUI, TMP_FontAsset and TextAlignmentOptions
// (plain headless engine replacement): the text is kept (nothing is drawn); colour, enabled state and
// rect come from UnityEngine.UI.Graphic; preferred sizes (also as a layout element) are estimated
// from the text and font size.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535
    }

    /// <summary>A font asset (blank: there are no glyphs here).</summary>
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected float m_lineSpacing;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
        /// <summary>Extra space between lines, in font units (0 = the font's own spacing).</summary>
        public float lineSpacing { get => m_lineSpacing; set => m_lineSpacing = value; }

        /// <summary>The alpha of the text's colour.</summary>
        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        // Estimates: a character is half the font size wide, a line 1.2 font sizes high (plus the
        // line spacing); rich-text tags take no room.
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in Lines()) longest = Math.Max(longest, line.Length);
                return longest * m_fontSize * 0.5f;
            }
        }

        public virtual float preferredHeight
        {
            get
            {
                var lines = Lines();
                if (lines.Length == 1 && lines[0].Length == 0) return 0f;
                return lines.Length * m_fontSize * 1.2f + (lines.Length - 1) * m_lineSpacing * m_fontSize * 0.01f;
            }
        }

        string[] Lines()
        {
            var s = m_text ?? "";
            var sb = new System.Text.StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '<')
                {
                    int close = s.IndexOf('>', i);
                    if (close > i) { i = close; continue; }
                }
                sb.Append(s[i]);
            }
            return sb.ToString().Replace("\r", "").Split('\n');
        }
    }

    /// <summary>The UI (canvas) text of TextMesh Pro; a layout element of its preferred size.</summary>
    public class TextMeshProUGUI : TMP_Text, ILayoutElement
    {
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
    }
}
