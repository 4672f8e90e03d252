/*
 * Tints this object's SpriteRenderer between startColor and endColor for a progress ratio given by
 * its caller.
 */
using UnityEngine;

public class GameTimeOfDayColors : MonoBehaviour
{

    [SerializeField] private Color startColor;
    [SerializeField] private Color endColor;
    [Range(0, 1)]
    [SerializeField] private float lerpRatio;
    
    /// <summary>
    /// The default curve is linear, so the ratio passes through unchanged.
    /// </summary>
    [SerializeField] private AnimationCurve animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    
    private SpriteRenderer spriteRenderer;

    public void UpdateColor(float ratio)
    {
    	// Looked up on the first call and cached for later calls.
    	if(spriteRenderer == null)
        {
	        spriteRenderer = GetComponent<SpriteRenderer>();
        } 

	    if(spriteRenderer == null)
        {
            Debug.LogError("SpriteRenderer is null");
        }
	    var lerpedColor = Color.Lerp(startColor, endColor, animationCurve.Evaluate(ratio)); // color follows the animation curve
    	spriteRenderer.color = lerpedColor;
    }
    
}
