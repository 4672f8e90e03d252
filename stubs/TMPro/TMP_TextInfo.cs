// Stand-in for TextMesh Pro's TMP_TextInfo, TMP_CharacterInfo and TMP_MeshInfo: the laid-out characters and their vertices.
using UnityEngine;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int materialReferenceIndex;
        public int vertexIndex;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public int vertexCount;
        public Vector3[] vertices;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { vertices = new Vector3[0] } };

        public TMP_MeshInfo[] CopyMeshInfoVertexData()
        {
            // Only the vertex arrays are duplicated here; TextMesh Pro's copy also duplicates the
            // UV and color arrays.
            TMP_MeshInfo[] copy = (TMP_MeshInfo[])meshInfo.Clone();
            for (int i = 0; i < copy.Length; i++)
            {
                copy[i].vertices = (Vector3[])meshInfo[i].vertices.Clone();
            }
            return copy;
        }
    }
}
