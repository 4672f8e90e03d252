/*
 * Shows a rotating hint text. SetupHints builds the list: in Recorder mode a shuffled set of
 * localized hints plus a click hint, followed in every mode by the explanation text. The list then
 * advances every 12 seconds or on click. In other modes the click button is disabled and no timer
 * runs, so only the first entry is shown.
 */
using Classplash;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HintsController : MonoBehaviour
{
    [SerializeField] private RectTransform hintsParent;
    [SerializeField] private TextMeshProUGUI hintsText;

    private List<string> hints;
    private int tipIndex;
    private IEnumerator setNextTipRoutine;

    private const float nextTipDelta = 12f;
    private const float durationAnimationHintsAppear = 0.2f;

    public void SetupHints()
    {
        hints = new List<string>();
        var button = hintsText.GetComponent<Button>();
        if (UserProfile.Active.GameInputType == GameInputType.Recorder)
        {
            hints.AddRange(Language.GetList("flute-master/hints/hint"));
            hints.Add(Language.Get("flute-master/hints/hint-click"));
            // Only the Recorder hints are shuffled; the explanation is added afterwards, so it
            // always comes last in the cycle.
            hints.Shuffle();

            // Removes the listener before adding it, so repeated SetupHints calls do not stack
            // click handlers.
            button.onClick.RemoveListener(OnHintsClick);
            button.onClick.AddListener(OnHintsClick);
        }
        else
        {
            button.enabled = false;
        }

        // In non-Recorder mode this is the only entry, so the text always shows the explanation.
        hints.Add(Language.Get("flute-master/finger-tutorial/explanation"));

        tipIndex = 0;
        setTipText();
    }

    void setTipText()
    {
        hintsText.text = hints[tipIndex];
        // Advances cyclically; with 3 hints the index goes 0, 1, 2, 0.
        tipIndex = (tipIndex + 1) % hints.Count;
        if (UserProfile.Active.GameInputType == GameInputType.Recorder)
        {
            // Completes any running pop-in before starting a new one, so the scale does not stay
            // stuck partway.
            hintsText.transform.DOComplete();
            hintsText.transform.DOScale(Vector3.zero, durationAnimationHintsAppear).From(); 

            // Each displayed tip schedules the next one, and this handle is what ResetHints stops.
            setNextTipRoutine = timedSetNextTip();
            StartCoroutine(setNextTipRoutine);
        }
    }

    IEnumerator timedSetNextTip()
    {
        yield return new WaitForSeconds(nextTipDelta);
        setTipText();
    }

    public void ResetHints()
    {
        // Stops only the pending timer; the current text stays visible.
        if (setNextTipRoutine != null)
        {
            StopCoroutine(setNextTipRoutine);
        }
    }

    void OnHintsClick()
    {
        ResetHints();
        setTipText();
    }
}
