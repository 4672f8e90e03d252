// Stand-in for UnityEngine.UI.ScrollRect: the content, the viewport and the scroll position as data (0..1 on each axis,
// 0 = left/bottom). No layout, no inertia, no wheel.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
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
                // This fires at once here, whereas Unity fires it from LateUpdate once the content
                // has moved.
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
    }
}
