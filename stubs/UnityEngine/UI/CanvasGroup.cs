// Stand-in for UnityEngine.CanvasGroup: a group alpha and the interactable/raycast switches that the UI below it obeys.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }
}
