// Stand-in for UnityEngine.UI.ScrollRect (plain headless engine replacement): the content really moves
// within the viewport: dragging, inertia and the elastic/clamped limits run each frame in LateUpdate;
// normalizedPosition reads and sets where the content stands; linked scrollbars follow and drive it;
// onValueChanged fires when the content moves.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [SelectionBase, DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Scrollbar m_HorizontalScrollbar, m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] Vector2 m_Velocity, m_PointerStartLocalCursor, m_ContentStartPosition, m_PrevPosition;
        [NonSerialized] bool m_Dragging, m_HasPrev;
        [NonSerialized] Scrollbar m_HListened, m_VListened;
        // bounds in the viewport's local space
        [NonSerialized] Vector2 m_ViewMin, m_ViewMax, m_ContentMin, m_ContentMax;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set { m_VerticalScrollbar = value; Listen(); } }
        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

        protected override void OnEnable()
        {
            base.OnEnable();
            Listen();
            m_HasPrev = false;
        }
        protected override void OnDisable()
        {
            if (m_HListened != null) m_HListened.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            if (m_VListened != null) m_VListened.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
            m_HListened = m_VListened = null;
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        void Listen()
        {
            if (!isActiveAndEnabled) return;
            if (m_HListened != m_HorizontalScrollbar)
            {
                if (m_HListened != null) m_HListened.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
                m_HListened = m_HorizontalScrollbar;
                if (m_HListened != null) m_HListened.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            }
            if (m_VListened != m_VerticalScrollbar)
            {
                if (m_VListened != null) m_VListened.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
                m_VListened = m_VerticalScrollbar;
                if (m_VListened != null) m_VListened.onValueChanged.AddListener(SetVerticalNormalizedPosition);
            }
        }
        void SetHorizontalNormalizedPosition(float value) => SetNormalizedPosition(value, 0);
        void SetVerticalNormalizedPosition(float value) => SetNormalizedPosition(value, 1);

        // ---- bounds
        protected void UpdateBounds()
        {
            var view = viewRect;
            if (view == null) return;
            var vr = view.rect;
            m_ViewMin = vr.min; m_ViewMax = vr.max;
            if (m_Content == null) { m_ContentMin = m_ViewMin; m_ContentMax = m_ViewMax; return; }
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (var c in corners)
            {
                Vector2 p = view.InverseTransformPoint(c);
                min = Vector2.Min(min, p); max = Vector2.Max(max, p);
            }
            // content smaller than the view: pad it to the view's size around its pivot, as Unity does
            var size = max - min; var center = (min + max) * 0.5f; var viewSize = m_ViewMax - m_ViewMin;
            for (int a = 0; a < 2; a++)
            {
                float excess = viewSize[a] - size[a];
                if (excess > 0) { center[a] -= excess * (m_Content.pivot[a] - 0.5f); size[a] = viewSize[a]; }
            }
            m_ContentMin = center - size * 0.5f; m_ContentMax = center + size * 0.5f;
        }

        Vector2 CalculateOffset(Vector2 delta)
        {
            var offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted) return offset;
            Vector2 min = m_ContentMin, max = m_ContentMax;
            if (m_Horizontal)
            {
                min.x += delta.x; max.x += delta.x;
                if (min.x > m_ViewMin.x) offset.x = m_ViewMin.x - min.x;
                else if (max.x < m_ViewMax.x) offset.x = m_ViewMax.x - max.x;
            }
            if (m_Vertical)
            {
                min.y += delta.y; max.y += delta.y;
                if (max.y < m_ViewMax.y) offset.y = m_ViewMax.y - max.y;
                else if (min.y > m_ViewMin.y) offset.y = m_ViewMin.y - min.y;
            }
            return offset;
        }

        float GetNormalizedPosition(int axis)
        {
            UpdateBounds();
            float contentSize = m_ContentMax[axis] - m_ContentMin[axis], viewSize = m_ViewMax[axis] - m_ViewMin[axis];
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
                return m_ViewMin[axis] > m_ContentMin[axis] ? 1f : 0f;
            return (m_ViewMin[axis] - m_ContentMin[axis]) / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            UpdateBounds();
            float hidden = (m_ContentMax[axis] - m_ContentMin[axis]) - (m_ViewMax[axis] - m_ViewMin[axis]);
            float contentMin = m_ViewMin[axis] - value * hidden;
            float newLocal = m_Content.localPosition[axis] + contentMin - m_ContentMin[axis];
            var local = m_Content.localPosition;
            if (Mathf.Abs(local[axis] - newLocal) > 0.01f)
            {
                local[axis] = newLocal;
                m_Content.localPosition = local;
                var v = m_Velocity; v[axis] = 0; m_Velocity = v;
                UpdateBounds();
            }
        }

        static float RubberDelta(float overStretching, float viewSize) => (1 - 1 / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1)) * viewSize * Mathf.Sign(overStretching);

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition) { m_Content.anchoredPosition = position; UpdateBounds(); }
        }

        // ---- pointer
        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Velocity = Vector2.zero;
        }
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            UpdateBounds();
            // This stub converts the press position with no camera. Unity's ScrollRect converts
            // the current pointer position with the event's press camera, so on a camera-space
            // canvas the drag's starting point can differ.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.pressPosition, null, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            // No camera is passed here either, where Unity passes the event's press camera.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out var localCursor)) return;
            UpdateBounds();
            var position = m_ContentStartPosition + (localCursor - m_PointerStartLocalCursor);
            var offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                var viewSize = m_ViewMax - m_ViewMin;
                if (offset.x != 0) position.x -= RubberDelta(offset.x, viewSize.x);
                if (offset.y != 0) position.y -= RubberDelta(offset.y, viewSize.y);
            }
            SetContentAnchoredPosition(position);
        }
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            UpdateBounds();
            var delta = data.scrollDelta;
            delta.y *= -1;
            if (m_Vertical && !m_Horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0; }
            if (m_Horizontal && !m_Vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0; }
            var position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
            if (m_MovementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
            SetContentAnchoredPosition(position);
        }

        // ---- each frame: inertia, elastic return, clamping, scrollbars, onValueChanged
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            UpdateBounds();
            float dt = Time.unscaledDeltaTime;
            var offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                var position = m_Content.anchoredPosition;
                for (int a = 0; a < 2; a++)
                {
                    var v = m_Velocity;
                    if (m_MovementType == MovementType.Elastic && offset[a] != 0)
                    {
                        float speed = v[a];
                        float smooth = Mathf.Max(0.0001f, m_Elasticity);
                        position[a] = SmoothDamp(position[a], position[a] + offset[a], ref speed, smooth, dt);
                        if (Mathf.Abs(speed) < 1) speed = 0;
                        v[a] = speed;
                    }
                    else if (m_Inertia)
                    {
                        v[a] *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(v[a]) < 1) v[a] = 0;
                        position[a] += v[a] * dt;
                    }
                    else v[a] = 0;
                    m_Velocity = v;
                }
                if (m_MovementType == MovementType.Clamped)
                    position += CalculateOffset(position - m_Content.anchoredPosition);
                SetContentAnchoredPosition(position);
            }
            if (m_Dragging && m_Inertia && dt > 0)
            {
                var newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / dt;
                m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, dt * 10);
            }
            var now = m_Content.anchoredPosition;
            if (!m_HasPrev || now != m_PrevPosition)
            {
                UpdateScrollbars();
                if (m_HasPrev) m_OnValueChanged.Invoke(normalizedPosition);
            }
            m_PrevPosition = now;
            m_HasPrev = true;
        }

        static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float dt)
        {
            float omega = 2f / smoothTime, x = omega * dt;
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target, temp = (velocity + omega * change) * dt;
            velocity = (velocity - omega * temp) * exp;
            float output = target + (change + temp) * exp;
            if (target - current > 0 == output > target) { output = target; velocity = dt > 0 ? (output - target) / dt : 0; }
            return output;
        }

        void UpdateScrollbars()
        {
            var viewSize = m_ViewMax - m_ViewMin; var contentSize = m_ContentMax - m_ContentMin;
            if (m_HorizontalScrollbar != null)
            {
                // The size here is only view over content, for example view 100 over content 400
                // gives 0.25. Unity also subtracts how far elastic content is pulled past its
                // edge, so its bar shrinks while the content is overstretched. This stub leaves
                // that out.
                m_HorizontalScrollbar.size = contentSize.x > 0 ? Mathf.Clamp01(viewSize.x / contentSize.x) : 1;
                m_HorizontalScrollbar.SetValueWithoutNotify(horizontalNormalizedPosition);
            }
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.size = contentSize.y > 0 ? Mathf.Clamp01(viewSize.y / contentSize.y) : 1;
                m_VerticalScrollbar.SetValueWithoutNotify(verticalNormalizedPosition);
            }
        }
    }
}
