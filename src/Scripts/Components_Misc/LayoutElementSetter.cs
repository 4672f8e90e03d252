/*
 * Makes the attached LayoutElement square from a RectTransform's height, for example as the target
 * of a dimension-change event.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class LayoutElementSetter : MonoBehaviour
{
    [HideInInspector]
    private LayoutElement _layoutElement;
    /// <summary>
    /// Looked up once and cached; RequireComponent guarantees it exists.
    /// </summary>
    private LayoutElement LayoutElement
    {
        get
        {
            if (_layoutElement == null)
            {
                _layoutElement = GetComponent<LayoutElement>();
            }

            return _layoutElement;
        }
    }

    public void SetFromRectTransformHeight(RectTransform rectTransform)
    {
        // sizeDelta.y equals the height only when the vertical anchors coincide.
        float size = rectTransform.sizeDelta.y;
        if (LayoutElement.preferredWidth != size)
        {
            LayoutElement.preferredWidth = size;
        }

        if (LayoutElement.preferredHeight != size)
        {
            LayoutElement.preferredHeight = size;
        }
    }
}
