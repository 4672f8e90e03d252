/*
 * The first tint stores the text's own colour, and restore puts it back. After a release,
 * isPointerOver chooses between the highlight and the own colour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

// Tints the text of a button while the pointer is over it or presses it.
public class TextColorChangeOnInteract : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {

    [SerializeField] private Color highlightedColor = new Color32(140, 70, 20, 255);
    [SerializeField] private Color pressedColor = new Color32(90, 40, 10, 255);

    private TMP_Text text;
    private Color normalColor;
    private bool isTinted;
    private bool isPointerOver;

    public void OnPointerEnter(PointerEventData eventData) {
        isPointerOver = true;
        tint(highlightedColor);
    }

    public void OnPointerExit(PointerEventData eventData) {
        isPointerOver = false;
        restore();
    }

    public void OnPointerDown(PointerEventData eventData) {
        tint(pressedColor);
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (isPointerOver) {
            tint(highlightedColor);
        } else {
            restore();
        }
    }

    /// <summary>
    /// Disabling the object mid-hover or mid-press does not leave the text tinted.
    /// </summary>
    void OnDisable() {
        restore();
    }

    private void tint(Color color) {
        // The text is found in the children on the first tint.
        if (text == null) {
            text = GetComponentInChildren<TMP_Text>();
        }
        // Only the first tint stores the colour, so going from highlighted to pressed keeps the
        // original.
        if (!isTinted) {
            normalColor = text.color;
            isTinted = true;
        }
        text.color = color;
    }

    private void restore() {
        // Nothing is done before any tint, when text may still be null.
        if (isTinted) {
            text.color = normalColor;
            isTinted = false;
        }
    }
}
