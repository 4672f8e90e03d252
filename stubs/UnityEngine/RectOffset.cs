// Stand-in for Unity's RectOffset: the left offset of a layout's padding.
namespace UnityEngine
{
    public class RectOffset
    {
        public int left { get; set; }
    }
}
