/*
 * Scrolls vertically so the element's centre sits in the middle of the viewport, clamped to the
 * ends of the content.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectScrollToElement : MonoBehaviour
{
	public void ScrollToElement(GameObject element)
	{
		ScrollRect scrollRect = GetComponent<ScrollRect>();
		RectTransform content = scrollRect.content;
		RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)scrollRect.transform;
		float scrollable = content.rect.height - viewport.rect.height;
		// Content that fits the viewport has nothing to scroll, and this also keeps the division
		// below from dividing by zero.
		if (scrollable <= 0)
		{
			return;
		}
		// distance of the element's centre from the content's top, in the content's space
		float fromTop = content.rect.y + content.rect.height - content.InverseTransformPoint(element.transform.position).y;
		float offset = Mathf.Clamp(fromTop - viewport.rect.height / 2, 0, scrollable);
		// Content 1000 tall and viewport 400 give scrollable 600; an element 700 from the top
		// gives offset 500 and position 1 - 500/600 ≈ 0.17.
		scrollRect.verticalNormalizedPosition = 1 - offset / scrollable;
	}
}
