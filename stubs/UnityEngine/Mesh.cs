// Stand-in for Unity's Mesh: a plain holder of vertex positions (nothing is drawn).
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] meshVertices = new Vector3[0];

        public Vector3[] vertices
        {
            get => (Vector3[])meshVertices.Clone();
            set => meshVertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }
    }
}
