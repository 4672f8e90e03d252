/*
 * Keeps a 0–1 Slider and the ScrollRect's vertical position in step both ways.
 * SetValueWithoutNotify stops each update from firing back into the other.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectSliderExtension : MonoBehaviour
{
	public Slider VerticalSlider;

	private ScrollRect scrollRect;

	private void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();
		VerticalSlider.minValue = 0;
		VerticalSlider.maxValue = 1;
		VerticalSlider.SetValueWithoutNotify(scrollRect.verticalNormalizedPosition);
		VerticalSlider.onValueChanged.AddListener(v => scrollRect.verticalNormalizedPosition = v);
		scrollRect.onValueChanged.AddListener(p => VerticalSlider.SetValueWithoutNotify(p.y));
	}
}
