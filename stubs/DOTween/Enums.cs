// Stand-in for DOTween's enums and callback delegate: Ease (with its easing curves), LoopType, UpdateType, TweenCallback.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// EaseCurves maps 0–1 progress to an eased fraction; Linear and any unmatched value return t
    /// unchanged.
    /// </summary>
    public delegate void TweenCallback();

    /// <summary>
    /// Only six easings, numbered from zero, unlike DOTween's Ease, which begins with Unset and has
    /// many more.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InOutQuad,
        OutQuint,
        OutBack,
        OutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum UpdateType
    {
        Fixed = 2
    }

    internal static class EaseCurves
    {
        public static float Evaluate(Ease ease, float t, float overshoot)
        {
            switch (ease)
            {
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutQuint:
                    return 1f - (float)Math.Pow(1f - t, 5);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((overshoot + 1f) * t + overshoot) + 1f;
                case Ease.OutBounce:
                    if (t < 1f / 2.75f)
                    {
                        return 7.5625f * t * t;
                    }
                    if (t < 2f / 2.75f)
                    {
                        t -= 1.5f / 2.75f;
                        return 7.5625f * t * t + 0.75f;
                    }
                    if (t < 2.5f / 2.75f)
                    {
                        t -= 2.25f / 2.75f;
                        return 7.5625f * t * t + 0.9375f;
                    }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default:
                    return t;
            }
        }
    }
}
