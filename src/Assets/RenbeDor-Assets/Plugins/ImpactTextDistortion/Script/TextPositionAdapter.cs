/*
 * Shifts the text's local position by its character count: each text change recomputes the
 * position from the one saved in Start, adding a fraction of positionAdd that grows from 0 at
 * minLength characters to 1 at maxLength.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TextPositionAdapter : MonoBehaviour
{
    // Resources
    [SerializeField] private bool doUpdatePosition = true;
    [SerializeField] private int minLength = 5;
    [SerializeField] private int maxLength = 9;
    [SerializeField] private Vector3 positionAdd = Vector3.zero;

    // Private
    private TMP_Text m_TextComponent;
    private Vector3 originalPosition;

    void OnEnable() { TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED); }

    void OnDisable() { TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED); }

    private void Start()
    {
        originalPosition = transform.localPosition;
        m_TextComponent = GetComponent<TMP_Text>();

        ON_TEXT_CHANGED(m_TextComponent);
    }

    void ON_TEXT_CHANGED(UnityEngine.Object obj)
    {
        if (doUpdatePosition == false)
            return;

        if (obj != m_TextComponent)
            return;

        // E.g. with 5 and 9, a 7-character text gives 0.5, so half of positionAdd is added; a
        // 3-character text gives 0 and leaves the saved position.
        float levelOfWeight = Mathf.InverseLerp(minLength, maxLength, m_TextComponent.text.Length);
        Vector3 newPosition = originalPosition;
        newPosition += Mathf.Clamp01(levelOfWeight) * positionAdd;

        m_TextComponent.transform.localPosition = newPosition;
    }
}
