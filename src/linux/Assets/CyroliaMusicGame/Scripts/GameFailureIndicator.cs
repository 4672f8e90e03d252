/*
 * Shows a failure level as one sprite from StateTextures, with a looping scale pulse that grows
 * stronger and faster as the level rises. Increment steps the level down toward 0 and Decrement
 * steps it up toward the last sprite, and both are ignored while disabled. Every level change goes
 * through setState, which swaps the sprite and replaces the single live pulse tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameFailureIndicator : MonoBehaviour
{
    public Sprite[] StateTextures;
    public Image IndicatorTexture;
    public GameObject TrainingIndicator;

    /// <summary>
    /// Index into StateTextures; 0 is the resting sprite with no pulse.
    /// </summary>
    private int currentState = 0;

    private bool disabled;

    private Tween popTween = null;

    void Start()
    {
        disabled = true;

        Enable();
    }

    public void Enable()
    {
        TrainingIndicator.SetActive(false);
        IndicatorTexture.enabled = true;

        currentState = 0;
        setState(currentState);
        disabled = false;
    }

    public void Disable()
    {
        if (!disabled)
        {
            currentState = 0;
            setState(currentState);
            disabled = true;
            TrainingIndicator.SetActive(true);
            IndicatorTexture.enabled = false;
        }
    }

    public void Increment()
    {
        if (!disabled && currentState > 0)
        {
            setState(--currentState);
        }
    }

    public void Decrement()
    {
        if (!disabled && currentState < StateTextures.Length - 1)
        {
            setState(++currentState);
        }
    }

    private void setState(int state)
    {
        IndicatorTexture.sprite = StateTextures[state];

        // always stop before changing scale
        stopPopping();
        // With 5 sprites and state 2 the scale is 1.2, so the target size is 1.296, each pop takes
        // 0.125 s, and each burst is followed by a 0.333 s pause.
        if (state > 0)
        {
            // do infinite pop
            var scale = 1 + (.5f * state) / StateTextures.Length;
            popTween = infinitePop(IndicatorTexture.transform, 1.08f * scale, .15f / scale, .4f / scale, 4);
        }
    }

    private Tween infinitePop(Transform t, float scale, float popDuration, float timeBetweenSubLoops, int nSubLoops = 4)
    {
        return DOTween.Sequence().Append(
            t.DOScale(scale, popDuration).SetLoops(nSubLoops, LoopType.Yoyo)
            ).AppendInterval(timeBetweenSubLoops).SetLoops(-1);
    }

    private void stopPopping()
    {
        if (popTween != null)
        {
            popTween.Kill();
            popTween = null;
            // Resets scale so the next pulse starts from normal size.
            IndicatorTexture.transform.localScale = Vector3.one;
        }
    }
}
