// Stand-in for DOTween's static entry point (DOTween.Init, Sequence, To, Kill) and its tween manager driven by the frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    /// <summary>
    /// Created tweens sit in one static list, which TweenManager walks over a copy on each
    /// Engine.FrameUpdate. It advances active tweens by Time.deltaTime and kills any whose Unity
    /// object target has been destroyed. Kill finds tweens by reference-equal target and can
    /// complete them first.
    /// </summary>
    public static class DOTween
    {
        /// <summary>
        /// Returns nothing here, unlike DOTween's Init, which returns an IDOTweenInit for further
        /// settings.
        /// </summary>
        public static void Init()
        {
            TweenManager.Hook();
        }

        public static Sequence Sequence()
        {
            return TweenManager.Add(new Sequence());
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return TweenManager.Float(getter, setter, endValue, duration, null);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in TweenManager.WithTarget(targetOrId))
            {
                if (complete)
                {
                    t.CompleteNow(true);
                }
                t.Kill();
                count++;
            }
            return count;
        }
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static bool hooked;

        static TweenManager()
        {
            Hook();
        }

        internal static void Hook()
        {
            if (hooked)
            {
                return;
            }
            hooked = true;
            Engine.FrameUpdate += Update;
        }

        internal static void Reset()
        {
            tweens.Clear();
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        internal static List<Tween> WithTarget(object target)
        {
            return tweens.FindAll(t => ReferenceEquals(t.target, target));
        }

        private static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active)
                {
                    continue;
                }
                if (t.target is UnityEngine.Object o && o == null)
                {
                    t.Kill();
                    continue;
                }
                try
                {
                    t.Advance(Time.deltaTime);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: a tween whose target fails is killed, with a warning.
                    t.Kill();
                    Debug.LogWarning("DOTween safe mode: a tween was killed because its target failed: " + e.Message);
                }
            }
        }

        internal static Tweener Float(Func<float> getter, Action<float> setter, float endValue, float duration, object target)
        {
            var t = new TweenerOf<float>(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);
            t.target = target;
            return Add(t);
        }

        internal static Tweener Vector2(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration, object target)
        {
            var t = new TweenerOf<Vector2>(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);
            t.target = target;
            return Add(t);
        }

        internal static Tweener Vector3(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, object target, Func<Vector3, Vector3, Vector3> pathEnd = null)
        {
            var t = new TweenerOf<Vector3>(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b, pathEnd);
            t.target = target;
            return Add(t);
        }
    }
}
