/*
 * Holds a beam's body, left and right transforms; Awake caches its own transform, and each
 * renderer property calls GetComponent anew on every read.
 */
using UnityEngine;

public class BeamObject : MonoBehaviour {
    public Transform BodyTransform;
    public Transform LeftTransform;
    public Transform RightTransform;
    
    public Transform Transform { get; private set; }
    public Renderer BodyRenderer => BodyTransform.GetComponent<Renderer>();
    public Renderer LeftRenderer => LeftTransform.GetComponent<Renderer>();
    public Renderer RightRenderer => RightTransform.GetComponent<Renderer>();

    private void Awake()
    {
        Transform = transform;
    }
}
