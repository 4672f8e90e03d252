// Stand-in for DOTween's shortcut extension methods on Unity components (move, scale, rotate, fade, fill, value, size).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut wraps one component property in a getter and setter for TweenManager and
    /// passes the component as target, which DOKill and DOComplete use to find its tweens.
    /// Single-axis and alpha shortcuts tween one float and write it back into the rest of the
    /// current value, rounding it first when snapping is on.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            int count = 0;
            foreach (Tween t in TweenManager.WithTarget(target))
            {
                t.CompleteNow(withCallbacks);
                count++;
            }
            return count;
        }

        /// <summary>
        /// Takes no snapping argument here, unlike DOTween's DOMove and DOLocalMove, which both
        /// have an optional one.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenManager.Vector3(() => target.position, v => target.position = v, endValue, duration, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenManager.Vector3(() => target.localPosition, v => target.localPosition = v, endValue, duration, target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return LocalMoveAxis(target, 0, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return LocalMoveAxis(target, 1, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return LocalMoveAxis(target, 2, endValue, duration, snapping);
        }

        private static Tweener LocalMoveAxis(Transform target, int axis, float endValue, float duration, bool snapping)
        {
            return TweenManager.Float(() =>
            {
                Vector3 p = target.localPosition;
                return axis == 0 ? p.x : axis == 1 ? p.y : p.z;
            }, x =>
            {
                Vector3 p = target.localPosition;
                x = snapping ? (float)Math.Round(x) : x;
                target.localPosition = new Vector3(axis == 0 ? x : p.x, axis == 1 ? x : p.y, axis == 2 ? x : p.z);
            }, endValue, duration, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenManager.Vector3(() => target.localScale, v => target.localScale = v, endValue, duration, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return TweenManager.Float(() => target.localScale.x, x =>
            {
                Vector3 s = target.localScale;
                s.x = x;
                target.localScale = s;
            }, endValue, duration, target);
        }

        /// <summary>
        /// Has no RotateMode argument, unlike DOTween's DORotate; ShortestPath picks, for each
        /// axis, the end angle nearest the start, e.g. 350 to 10 gives 370.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return TweenManager.Vector3(() => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, target, ShortestPath);
        }

        private static Vector3 ShortestPath(Vector3 from, Vector3 to)
        {
            return from + new Vector3(WrapAngle(to.x - from.x), WrapAngle(to.y - from.y), WrapAngle(to.z - from.z));
        }

        private static float WrapAngle(float a)
        {
            a %= 360f;
            if (a > 180f)
            {
                a -= 360f;
            }
            else if (a < -180f)
            {
                a += 360f;
            }
            return a;
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return TweenManager.Float(() => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return TweenManager.Float(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return TweenManager.Vector2(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenManager.Float(() => target.alpha, a => target.alpha = a, endValue, duration, target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Fade(() => target.color, c => target.color = c, endValue, duration, target);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(() => target.color, c => target.color = c, endValue, duration, target);
        }

        private static Tweener Fade(Func<Color> getter, Action<Color> setter, float endValue, float duration, object target)
        {
            return TweenManager.Float(() => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValue, duration, target);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return TweenManager.Float(() => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration, target);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            return TweenManager.Float(() => target.value, v => target.value = v, endValue, duration, target);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return TweenManager.Float(() => target.orthographicSize, s => target.orthographicSize = s, endValue, duration, target);
        }
    }
}
