// Stand-in for Unity's LayerMask: the project's layer table (Unity's built-in layers and the game's own) for NameToLayer.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] LayerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Popup", "Tertiary",
        };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return System.Array.IndexOf(LayerNames, layerName);
        }
    }
}
