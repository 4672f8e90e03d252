/*
 * Serializable settings for horizontal spacing: overall width, padding after the last event, and
 * the curve from duration to distance.
 */
using UnityEngine;

[System.Serializable]
public class FiguresHorizontalConfig
{
    public float MaxSize;
    public bool WasteLastEventSize = true;
    public float DistancePowerValue = 0.65f;
    public float DistanceMultiplier = 1f;
}
