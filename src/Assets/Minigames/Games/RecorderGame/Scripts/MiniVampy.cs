/*
 * Configures one note token: SetupVampy sets its background sprite and local position, and it
 * picks an accidental icon from the note name. A sharp shows the sharp icon. A flat shows the flat
 * icon, resized and raised. A natural hides the indicator object entirely.
 */
using Classplash;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MiniVampy : MonoBehaviour
{
    public Image Background;
    public Image AccidentalIndicator;

    public Sprite SharpIcon;
    public Sprite FlatIcon;

    public void SetToggleGroup(ToggleGroup group)
    {
        GetComponent<Toggle>().group = group;
    }

    public void SetupVampy(Sprite sprite, string noteName, Vector3 position)
    {
        Background.sprite = sprite;
        setAccidentalIndicatorImage(noteName);
        transform.localPosition = position;
    }

    void setAccidentalIndicatorImage(string noteName)
    {
        // The '#' check runs first, so "F#" shows the sharp icon and "Bb" reaches the flat branch;
        // both checks are case-sensitive, so only a lowercase 'b' counts as a flat.
        if (noteName.Contains("#"))
        {
            AccidentalIndicator.sprite = SharpIcon;
        }
        else if (noteName.Contains("b"))
        {
            AccidentalIndicator.sprite = FlatIcon;
            var rect = AccidentalIndicator.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(160f, 160f);
            rect.SetLocalPositionY(47f);
        }
        else
        {
            //Natural as no icon
            AccidentalIndicator.gameObject.SetActive(false);
        }
    }
}
