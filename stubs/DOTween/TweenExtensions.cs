// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions: chained settings and control of a tween.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// The settings methods store a value on the tween and return it for chaining, but delay and
    /// autokill stay unchanged on a tween already inside a sequence. The control methods act only
    /// on a live tween that is not nested, and WaitForCompletion keeps a coroutine waiting while
    /// the tween is active and unfinished.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.overshoot = overshoot;
            return t.SetEase(ease);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t.sequenceParent == null)
            {
                t.delay = delay;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.isRelative = isRelative;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t.sequenceParent == null)
            {
                t.autoKill = autoKillOnCompletion;
            }
            return t;
        }

        /// <summary>
        /// Ignores updateType here, so the tween still advances every frame, unlike DOTween, which
        /// moves UpdateType.Fixed tweens with the physics step.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween
        {
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            t.MakeFrom();
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        private sealed class WaitForTween : CustomYieldInstruction
        {
            private readonly Tween tween;

            public WaitForTween(Tween tween)
            {
                this.tween = tween;
            }

            public override bool keepWaiting
            {
                get { return tween.active && !tween.isComplete; }
            }
        }

        private static bool Controllable(Tween t)
        {
            return t != null && t.active && t.sequenceParent == null;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (Controllable(t) && (t.isBackwards ? t.fullPosition > 0f : !t.isComplete))
            {
                t.isPlaying = true;
            }
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (Controllable(t))
            {
                t.isPlaying = false;
            }
            return t;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (Controllable(t))
            {
                t.isBackwards = true;
                t.isPlaying = t.fullPosition > 0f || t.elapsedDelay < t.delay;
            }
        }

        public static void Restart(this Tween t)
        {
            if (Controllable(t))
            {
                t.Restart();
            }
        }

        public static void Complete(this Tween t)
        {
            if (Controllable(t))
            {
                t.CompleteNow(true);
            }
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Controllable(t))
            {
                return;
            }
            if (complete)
            {
                t.CompleteNow(true);
            }
            t.Kill();
        }

        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (!Controllable(t))
            {
                return;
            }
            t.elapsedDelay = t.delay;
            t.Goto(to, false);
            if (t.active)
            {
                t.isPlaying = andPlay && !t.isComplete;
            }
        }

        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active)
            {
                return 0f;
            }
            if (includeLoops && t.loops >= 0 || t.duration <= 0f)
            {
                return t.fullPosition;
            }
            float p = t.fullPosition % t.duration;
            return p == 0f && t.fullPosition > 0f && t.isComplete ? t.duration : p;
        }

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active)
            {
                return 0f;
            }
            if (includeLoops && t.loops >= 0)
            {
                float full = t.FullDuration;
                return full > 0f ? t.fullPosition / full : (t.isComplete ? 1f : 0f);
            }
            return t.duration > 0f ? t.Elapsed(false) / t.duration : (t.isComplete ? 1f : 0f);
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTween(t);
        }
    }
}
