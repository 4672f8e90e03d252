/*
 * Contract for skinning a beam's union, left and right renderers.
 */
using UnityEngine;
public interface BeamSkinner
{
    void LoadBeam(Renderer union, Renderer left, Renderer right);
}
