// Stand-in for UnityEngine.RectTransform: a Transform with a size and a pivot, anchored at the centre of its parent's rectangle (no layout).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { sizeDeltaValue = value; }
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set { pivotValue = value; }
        }

        public Rect rect
        {
            get { return new Rect(-pivotValue.x * sizeDeltaValue.x, -pivotValue.y * sizeDeltaValue.y, sizeDeltaValue.x, sizeDeltaValue.y); }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 anchor = AnchorPoint();
                return new Vector2(localPositionValue.x - anchor.x, localPositionValue.y - anchor.y);
            }
            set
            {
                Vector2 anchor = AnchorPoint();
                localPositionValue = new Vector3(value.x + anchor.x, value.y + anchor.y, localPositionValue.z);
            }
        }

        private Vector2 AnchorPoint()
        {
            if (!(parentTransform is RectTransform p))
            {
                return new Vector2(0f, 0f);
            }
            return new Vector2((0.5f - p.pivotValue.x) * p.sizeDeltaValue.x, (0.5f - p.pivotValue.y) * p.sizeDeltaValue.y);
        }
    }
}
