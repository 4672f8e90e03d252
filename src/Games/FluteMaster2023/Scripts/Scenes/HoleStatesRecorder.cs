/*
 * Wraps a HoleStatesController with a localized recorder-type label and a half-hole warning. When
 * a note is set, it passes the note on and scans the fingering for the first half-hole position. A
 * warning icon chosen by that position and the recorder type is then scaled in, or the warning is
 * scaled to zero if there is none. Language changes refresh both texts.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HoleStatesRecorder : MonoBehaviour
{
    /// <summary>
    /// Read from the wrapped controller, so it reflects whatever type SetRecorderType last passed
    /// down.
    /// </summary>
    public RecorderType RecorderType => holeStates.RecorderType;

    [Header("Sprite References")]
    [SerializeField] private Sprite WarningIconGerman;
    [SerializeField] private Sprite WarningIconBaroque;

    [Header("Local References")]
    [SerializeField] private HoleStatesController holeStates = null;
    [SerializeField] private TextMeshProUGUI recorderTypeText = null;
    [SerializeField] private GameObject halfHoleWarningParent = null;
    [SerializeField] private TextMeshProUGUI halfHoleWarningText = null;
    [SerializeField] private Image halfHoleWarningIcon = null;

    private const float animationDuration = 0.2f;

    void Awake()
    {
        halfHoleWarningText.text = Language.Get("flute-master/finger-tutorial/half-hole");
        // Unsubscribed in OnDestroy, so a destroyed object is never called back.
        Language.OnLanguageChanged += OnLanguageChanged;
    }

    void OnDestroy()
    {
        Language.OnLanguageChanged -= OnLanguageChanged;
    }

    public void SetRecorderType(RecorderType recorderType)
    {
        holeStates.SetRecorderType(recorderType);
        // Reads the type back through the property after the controller has been updated, so the
        // label matches the stored type.
        recorderTypeText.text = RecorderType.ToLocalizedName();
    }

    public void SetActiveRecorderTypeText(bool active)
    {
        recorderTypeText.transform.parent.gameObject.SetActive(active);
    }

    public void SetActiveHalfHoleWarning(bool active)
    {
        halfHoleWarningParent.SetActive(active);
    }

    public void SetFluteNoteIndex(int fluteNoteIndex)
    {
        holeStates.SetFluteNoteIndex(fluteNoteIndex);

        // Uses the same finger-position data as the hole sprites, so the warning matches the
        // displayed fingering.
        Sprite halfHoleIcon = FindHalfHoleIconForFluteIndex(fluteNoteIndex);
        if (halfHoleIcon != null)
        {
            // With no half hole the previous icon is kept, so it stays visible while the warning
            // shrinks.
            halfHoleWarningIcon.sprite = halfHoleIcon;
        }
        // Scales to 1 or 0 instead of deactivating, so the warning animates in and out.
        halfHoleWarningParent.transform.DOScale(halfHoleIcon != null ? 1f : 0, animationDuration);
    }

    Sprite FindHalfHoleIconForFluteIndex(int fluteNoteIndex)
    {
        if (fluteNoteIndex < 0)
        {
            return null;
        }

        var fingerPositions = Flute.GetFingerPositions(RecorderType, fluteNoteIndex);
        // Only the first half-hole position decides the icon; later ones are ignored.
        for (int i = 0; i < fingerPositions.Length; i++)
        {
            if (fingerPositions[i] == 2)
            {
                // Half hole
                if (i >= 2)
                {
                    // The same position rule as the hole sprites applies: positions 2 and up use
                    // the German icon, and positions 0 and 1 depend on the recorder type.
                    return WarningIconGerman;
                }
                else
                {
                    return RecorderType == RecorderType.German ? WarningIconGerman : WarningIconBaroque;
                }
            }
        }

        return null;
    }

    public void ClearFluteNoteIndex()
    {
        holeStates.ClearFluteNoteIndex();
    }

    public void ChangeRecorderTypeText(Vector3 localPosition, Vector3 localScale)
    {
        recorderTypeText.transform.parent.localPosition = localPosition;
        recorderTypeText.transform.parent.localScale = localScale;
    }

    private void OnLanguageChanged()
    {
        recorderTypeText.text = RecorderType.ToLocalizedName();
        halfHoleWarningText.text = Language.Get("flute-master/finger-tutorial/half-hole");
    }
}
