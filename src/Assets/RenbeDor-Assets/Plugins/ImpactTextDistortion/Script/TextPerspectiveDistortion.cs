using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Warps each visible glyph quad of the TMP_Text on this object through a perspective projection of
/// a fixed view transform.
/// </summary>
public class TextPerspectiveDistortion : MonoBehaviour
{
    // Text transform
    [SerializeField] private Vector3 textRotation = Vector3.zero;

    // World to Viewport Matrix
    [Header("World to Viewport Matrix")]
    [SerializeField] private Vector3 translation = new Vector3(0, 0, -220);
    [SerializeField] private Vector3 rotation = Vector3.zero;
    [SerializeField] private Vector3 scaling = Vector3.one;

    // Projection Matrix
    [Header("Projection Matrix")]
    [SerializeField] private float fov = 0.5f;
    [SerializeField] private float aspect = 1;
    [SerializeField] private float zNear = 0.01f;
    [SerializeField] private float zFar = 10000;
    /// <summary>
    /// Checked on each text change and at the end of each pass. Turning it off at run time ends the
    /// running loop after its current pass.
    /// </summary>
    [SerializeField] private bool doUpdateEveryFrame = false;

    // Private
    private TMP_Text m_TextComponent;

    // Used to track text changes for applying the effect if the text is written at run-time.
    bool hasTextChanged;
    bool ignoreCallbacks;

    void OnEnable()
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
    }

    void OnDisable() { TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED); }

    private void Start()
    {
        StartCoroutine(ApplyDistortion());
    }

    void ON_TEXT_CHANGED(UnityEngine.Object obj)
    {
        if (ignoreCallbacks == true)
            return;

        if (obj != m_TextComponent)
            return;

        // While the per-frame loop is running, the flag makes it re-copy the source vertices on
        // its next pass. Starting a second coroutine here would make two loops run at once.
        if (doUpdateEveryFrame == true) hasTextChanged = true;
        else StartCoroutine(ApplyDistortion());
    }

    IEnumerator ApplyDistortion()
    {
        // Text-changed events raised while this mesh is rebuilt and pushed are ignored. Otherwise
        // they would start another distortion pass from inside this one.
        ignoreCallbacks = true;

        if (m_TextComponent == null)
            m_TextComponent = GetComponent<TMP_Text>();

        // Force update of the text
        m_TextComponent.ForceMeshUpdate();

        // Get a reference to the text object Text Info
        TMP_TextInfo textInfo = m_TextComponent.textInfo;

        // Create copy of vertex attributes.
        TMP_MeshInfo[] cachedMeshInfo = textInfo.CopyMeshInfoVertexData();
        // cachedMeshInfo keeps the undistorted vertices. Each pass reads from it, so the
        // distortion never builds up over frames.
        hasTextChanged = false;

        while (true)
        {
            ignoreCallbacks = true;

            // Updated vertex attributes if text has changed
            if (hasTextChanged == true)
            {
                cachedMeshInfo = textInfo.CopyMeshInfoVertexData();
                hasTextChanged = false;
            }

            for (int i = 0; i < textInfo.characterCount; i++)
            {
                if (textInfo.characterInfo[i].isVisible == false)
                    continue;

                int materialIndex = textInfo.characterInfo[i].materialReferenceIndex;
                int vertexIndex = textInfo.characterInfo[i].vertexIndex;

                // Get a reference to the vertex attributes
                var sourceVertices = cachedMeshInfo[materialIndex].vertices;
                var destinationVertices = textInfo.meshInfo[materialIndex].vertices;

                // Apply distortion
                DistortVertices(vertexIndex, sourceVertices, destinationVertices);
            }

            // Push changes into meshes
            for (int i = 0; i < textInfo.meshInfo.Length; i++)
            {
                // Sub-meshes with no vertices are skipped.
                if (textInfo.meshInfo[i].vertexCount == 0)
                    continue;

                textInfo.meshInfo[i].mesh.vertices = textInfo.meshInfo[i].vertices;
                m_TextComponent.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
            }

            ignoreCallbacks = false;

            // In one-shot mode a single pass is made. Later text edits start a new coroutine
            // through ON_TEXT_CHANGED.
            if (doUpdateEveryFrame == false)
                break;

            yield return null;
        }
    }

    /// <summary>
    /// Each character is a quad: four consecutive vertices starting at vertexIndex.
    /// </summary>
    void DistortVertices(int vertexIndex, Vector3[] sourceVertices, Vector3[] destinationVertices)
    {
        // Distort
        destinationVertices[vertexIndex] = DistortVertex(sourceVertices[vertexIndex]);
        destinationVertices[vertexIndex + 1] = DistortVertex(sourceVertices[vertexIndex + 1]);
        destinationVertices[vertexIndex + 2] = DistortVertex(sourceVertices[vertexIndex + 2]);
        destinationVertices[vertexIndex + 3] = DistortVertex(sourceVertices[vertexIndex + 3]);
    }

    /// <summary>
    /// P and V are rebuilt for every vertex, so inspector changes show on the next pass.
    /// </summary>
    Vector3 DistortVertex(Vector3 vertex)
    {
        // Calculate projection matrix
        Matrix4x4 P = Matrix4x4.Perspective(fov, aspect, zNear, zFar);

        // Calculate world-to-viewport matrix
        Matrix4x4 V = Matrix4x4.TRS(translation, Quaternion.Euler(rotation), scaling);

        // Rotate the text around its pivot.
        vertex = (Quaternion.Euler(textRotation) * (vertex - Vector3.zero)) + Vector3.zero;

        // Apply distortion
        vertex = (P * V).MultiplyPoint(vertex);
        vertex.z = 0; // ALL z should be the same (to keep sort order)

        return vertex;
    }
}
