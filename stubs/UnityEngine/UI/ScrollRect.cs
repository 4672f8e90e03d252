// Stand-in for UnityEngine.UI.ScrollRect: the content, the viewport and the scroll position as data (0..1 on each axis,
// 0 = left/bottom); the wheel scrolls it by the sizes of the content and the viewport. No layout, no inertia.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private Vector2 position = new Vector2(0f, 1f);

        protected ScrollRect()
        {
        }

        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public float scrollSensitivity { get; set; } = 1f;

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get { return position; }
            set
            {
                Vector2 clamped = new Vector2(System.Math.Clamp(value.x, 0f, 1f), System.Math.Clamp(value.y, 0f, 1f));
                if (clamped.x == position.x && clamped.y == position.y)
                {
                    return;
                }
                position = clamped;
                onValueChanged.Invoke(position);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return position.x; }
            set { normalizedPosition = new Vector2(value, position.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return position.y; }
            set { normalizedPosition = new Vector2(position.x, value); }
        }

        // How far the content can move on each axis: its size beyond the viewport's.
        private Vector2 ScrollableSize()
        {
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            if (content == null || view == null)
            {
                return new Vector2(0f, 0f);
            }
            Rect c = content.rect;
            Rect v = view.rect;
            return new Vector2(c.width - v.width, c.height - v.height);
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive())
            {
                return;
            }
            Vector2 delta = data.scrollDelta;
            if (vertical && !horizontal && System.Math.Abs(delta.x) > System.Math.Abs(delta.y))
            {
                delta = new Vector2(0f, delta.x);
            }
            Vector2 size = ScrollableSize();
            Vector2 next = position;
            if (horizontal && size.x > 0f)
            {
                next.x -= delta.x * scrollSensitivity / size.x;
            }
            if (vertical && size.y > 0f)
            {
                next.y += delta.y * scrollSensitivity / size.y;
            }
            normalizedPosition = next;
        }
    }
}
