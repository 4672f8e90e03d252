// Stand-in for UnityEngine.UI's layout components (LayoutElement, LayoutGroup, VerticalLayoutGroup): their settings as data; nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        protected LayoutElement()
        {
        }

        public virtual float preferredWidth { get; set; } = -1f;

        public virtual float preferredHeight { get; set; } = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        protected VerticalLayoutGroup()
        {
        }
    }
}
