// Stand-in for UnityEngine.UI.Slider and Scrollbar (plain headless engine replacement): the value kept
// in range (whole numbers / steps), onValueChanged fired when it changes, the fill and handle rects'
// anchors following it, and a pointer press or drag over the control setting it from the position.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_FillRect, m_HandleRect;
        [SerializeField] Direction m_Direction = Direction.LeftToRight;
        [SerializeField] float m_MinValue = 0f, m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }
        public Direction direction { get => m_Direction; set { m_Direction = value; UpdateVisuals(); } }
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); UpdateVisuals(); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); UpdateVisuals(); } }
        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value); }
        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }

        int axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;
        bool reverse => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = ClampValue(input);
            if (m_Value == v) return;
            m_Value = v;
            UpdateVisuals();
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        protected override void OnEnable() { base.OnEnable(); Set(m_Value, false); UpdateVisuals(); }

        void UpdateVisuals()
        {
            float nv = normalizedValue;
            // The fill is always moved by its anchors here. Unity sets fillAmount instead when the
            // fill is an Image of the Filled type.
            if (m_FillRect != null)
            {
                Vector2 min = Vector2.zero, max = Vector2.one;
                if (reverse) min[axis] = 1f - nv; else max[axis] = nv;
                m_FillRect.anchorMin = min; m_FillRect.anchorMax = max;
            }
            if (m_HandleRect != null)
            {
                Vector2 min = Vector2.zero, max = Vector2.one;
                min[axis] = max[axis] = reverse ? 1f - nv : nv;
                m_HandleRect.anchorMin = min; m_HandleRect.anchorMax = max;
            }
        }

        void UpdateDrag(PointerEventData eventData)
        {
            // This stub tries the fill's parent first, then the handle's parent, and falls back to
            // the slider's own rect. Unity tries the handle's container first and does nothing
            // when it has neither container.
            var area = m_FillRect != null && m_FillRect.parent is RectTransform fp ? fp : m_HandleRect != null && m_HandleRect.parent is RectTransform hp ? hp : rectTransformOf(this);
            if (area == null || area.rect.size[axis] <= 0) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(area, eventData.position, null, out var local)) return;
            float val = Mathf.Clamp01((local[axis] - area.rect.position[axis]) / area.rect.size[axis]);
            normalizedValue = reverse ? 1f - val : val;
        }
        static RectTransform rectTransformOf(Component c) => c.transform as RectTransform;

        bool MayDrag(PointerEventData e) => IsActive() && IsInteractable() && e.button == PointerEventData.InputButton.Left;
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            base.OnPointerDown(eventData);
            // This stub always jumps the value to the press point. Unity leaves the value alone
            // when the press lands on the handle and keeps the grab offset for the drag.
            UpdateDrag(eventData);
        }
        public virtual void OnDrag(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData); }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
    }

    /// <summary>
    /// No OnPointerDown override here, so a press on the track outside the handle does not page the
    /// value toward the pointer, as Unity's click-repeat does.
    /// </summary>
    public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] Direction m_Direction = Direction.LeftToRight;
        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] int m_NumberOfSteps;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();
        [NonSerialized] Vector2 m_Offset;

        public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }
        public Direction direction { get => m_Direction; set { m_Direction = value; UpdateVisuals(); } }
        public float value
        {
            get
            {
                float v = m_Value;
                if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                return v;
            }
            set => Set(value);
        }
        public float size { get => m_Size; set { m_Size = Mathf.Clamp01(value); UpdateVisuals(); } }
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        int axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;
        bool reverse => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        void Set(float input, bool sendCallback = true)
        {
            float old = value;
            m_Value = Mathf.Clamp01(input);
            if (old == value) return;
            UpdateVisuals();
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }

        protected override void OnEnable() { base.OnEnable(); Set(m_Value, false); UpdateVisuals(); }

        void UpdateVisuals()
        {
            if (m_HandleRect == null) return;
            Vector2 min = Vector2.zero, max = Vector2.one;
            float movement = Mathf.Clamp01(value) * (1 - size);
            if (reverse) { min[axis] = 1 - movement - size; max[axis] = 1 - movement; }
            else { min[axis] = movement; max[axis] = movement + size; }
            m_HandleRect.anchorMin = min; m_HandleRect.anchorMax = max;
        }

        RectTransform Container => m_HandleRect != null && m_HandleRect.parent is RectTransform p ? p : transform as RectTransform;

        bool MayDrag(PointerEventData e) => IsActive() && IsInteractable() && e.button == PointerEventData.InputButton.Left;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!MayDrag(eventData) || Container == null) return;
            m_Offset = Vector2.zero;
            if (m_HandleRect != null && RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.pressPosition, null)
                && RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.pressPosition, null, out var local))
                m_Offset = local - m_HandleRect.rect.center;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            var c = Container;
            if (c == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(c, eventData.position, null, out var local)) return;
            var handleCorner = local - m_Offset - c.rect.position - (m_HandleRect != null ? m_HandleRect.rect.size - m_HandleRect.sizeDelta : Vector2.zero) * 0.5f;
            float remaining = c.rect.size[axis] * (1 - size);
            if (remaining <= 0) return;
            float v = handleCorner[axis] / remaining;
            Set(reverse ? 1f - v : v);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
    }
}
