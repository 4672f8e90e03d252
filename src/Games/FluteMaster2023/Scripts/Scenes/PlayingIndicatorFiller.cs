/*
 * Drives a fill bar with a glow. Setup resets it and fades the group in. IncreaseFill adds
 * progress until the bar counts as full. FadeOut hides everything. Setup must run before FadeOut
 * because it caches the CanvasGroup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class PlayingIndicatorFiller : MonoBehaviour
{
    [SerializeField] private Image filler = null;
    [SerializeField] private Image glow = null;

    private CanvasGroup canvasGroup;
    const float fadeDuration = 0.5f;


    public void Setup()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        filler.fillAmount = 0f;
        SetImageAlpha(glow, 0f);

        canvasGroup.DOFade(1f, fadeDuration);
    }


    public bool IncreaseFill(float amount)
    {
        // Uses 0.999 as the full threshold, so floating-point sums that stop just short of 1 still
        // count as full.
        if (filler.fillAmount >= 0.999f)
        {
            // Once full, further calls change nothing and return false; only the call that reaches
            // full returns true.
            return false;
        }

        filler.fillAmount += amount;
        // Raises glow alpha by 2 per second of frame time. When called each frame, the glow
        // reaches full in about 0.5 s.
        SetImageAlpha(glow, Mathf.Clamp01(glow.color.a + 2f * Time.deltaTime));

        return (filler.fillAmount >= 0.999f);
    }


    public void ResetFill()
    {
        filler.fillAmount = 0f;
    }


    public void StopGlow()
    {
        glow.DOFade(0f, 0.25f);
    }


    public void FadeOut()
    {
        // Kills any running glow tween first, so a pending fade-in cannot override this fade-out.
        DOTween.Kill(glow);
        glow.DOFade(0f, 0.25f);
        canvasGroup.DOFade(0f, fadeDuration);
    }


    void SetImageAlpha(Image image, float alpha)
    {
        var color = image.color;
        color.a = alpha;
        image.color = color;
    }
}
