/*
 * The emission module is a handle into the system, so setting enabled on the copy applies to the
 * particle system.
 */
using UnityEngine;

public static class ParticleSystemExtensions {
    public static void SetEmissionState(this ParticleSystem particleSystem, bool enabled) {
        var emission = particleSystem.emission;
        emission.enabled = enabled;
    }
}
