// Stand-in for Unity's Material: a named asset handle (the scripts only keep and pass materials around).
namespace UnityEngine
{
    public class Material : Object
    {
    }
}
