// Stand-in for Unity's Canvas: a plain marker component (no layout or drawing).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}
