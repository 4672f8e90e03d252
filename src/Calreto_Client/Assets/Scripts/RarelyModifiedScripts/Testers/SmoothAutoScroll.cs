/*
 * Component with ScrollRect scroll settings that switches itself off in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmoothAutoScroll : MonoBehaviour
{
    public ScrollRect ScrollRect;
    public float PercentPerSecond = 0.05f;
    public bool InvertScrolling;
    public bool IsScrolling;

    private void Start()
    {
        enabled = false;
    }
}
