/*
 * On each time update from GameController, writes the rounded score into the label. Both labels
 * stay hidden for the first DelayUntilEnabled seconds and pop in once play time passes it.
 * areLabelsDisabled starts false, so the first early update hides them. Tracking this state means
 * setLabelsState runs only when visibility changes, which makes the pop play once.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreLabelUpdater : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Label = null;
    [SerializeField] private TextMeshProUGUI StaticLabel = null;
    [SerializeField] private GameController GamePlayer = null;
    [SerializeField] private ScoreManager scoreManager = null;
    [SerializeField] private float DelayUntilEnabled = 2.5f;

    private bool areLabelsDisabled = false;

    private void Awake()
    {
        GamePlayer.OnTimeUpdate += updateProgress;
    }

    private void OnDestroy()
    {
        GamePlayer.OnTimeUpdate -= updateProgress;
    }

    private void updateProgress(float time, float totalTime)
    {
        float score = scoreManager.GetRoundedScore();

        Label.text = score.ToString();

        if (time > DelayUntilEnabled)
        {
            if (areLabelsDisabled)
            {
                setLabelsState(true);
            }
        }
        else
        {
            if (!areLabelsDisabled)
            {
                setLabelsState(false);
            }
        }
    }

    private void setLabelsState(bool enabled)
    {
        Label.enabled = enabled;
        StaticLabel.enabled = enabled;
        areLabelsDisabled = !enabled;

        if (enabled)
        {
            // Snaps the scale to zero, then grows it to one with an overshooting OutBack ease.
            transform.localScale = Vector3.zero;
            transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
        }
    }
}
