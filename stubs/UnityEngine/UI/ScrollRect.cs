// Stand-in for UnityEngine.UI.ScrollRect: content moved by drags and by normalized positions, computed from the rects; no inertia runs.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 pointerStart, contentStart;
        bool dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public Vector2 velocity { get; set; }
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        // Content bounds in the view's space: the content is taken as placed directly in the view, unscaled.
        float ContentMin(int axis)
        {
            var local = viewRect.InverseTransformPoint(m_Content.position);
            return local[axis] + (axis == 0 ? m_Content.rect.x : m_Content.rect.y);
        }
        float Hidden(int axis) { return m_Content.rect.size[axis] - viewRect.rect.size[axis]; }
        float ViewMin(int axis) { return axis == 0 ? viewRect.rect.x : viewRect.rect.y; }

        float GetNormalized(int axis)
        {
            if (m_Content == null) return 0f;
            float hidden = Hidden(axis);
            if (hidden <= 0f) return ViewMin(axis) > ContentMin(axis) ? 1f : 0f;
            return (ViewMin(axis) - ContentMin(axis)) / hidden;
        }
        void SetNormalized(float value, int axis)
        {
            if (m_Content == null) return;
            float hidden = Hidden(axis);
            float offset = ViewMin(axis) - value * hidden - ContentMin(axis);
            if (Mathf.Abs(offset) > 0.01f)
            {
                var p = m_Content.anchoredPosition;
                p[axis] += offset;
                m_Content.anchoredPosition = p;
                velocity = new Vector2(axis == 0 ? 0f : velocity.x, axis == 1 ? 0f : velocity.y);
                Changed();
            }
        }
        /// <summary>
        /// This stub fires at once, on every change. Unity fires onValueChanged from LateUpdate,
        /// once in a frame where the content moved.
        /// </summary>
        void Changed()
        {
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || m_Content == null) return;
            pointerStart = eventData.position;
            contentStart = m_Content.anchoredPosition;
            dragging = true;
        }
        /// <summary>
        /// The pointer button is not checked here, while Unity drags only with the left button. The
        /// content also moves freely, without the clamping or elasticity Unity's movement types
        /// apply.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || !IsActive() || m_Content == null) return;
            var d = eventData.position - pointerStart;
            var p = contentStart + d;
            if (!m_Horizontal) p.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) p.y = m_Content.anchoredPosition.y;
            if (p != m_Content.anchoredPosition) { m_Content.anchoredPosition = p; Changed(); }
        }
        public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }
        protected override void OnDisable() { dragging = false; velocity = Vector2.zero; base.OnDisable(); }
    }
}
