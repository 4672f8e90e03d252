// Stand-in for DOTween's Tween and Tweener: a timeline with delay, loops, ease and callbacks, moved by the frame or by Goto.
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float timeScale = 1f;

        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal float delay;
        internal float elapsedDelay;
        internal bool autoKill = true;
        internal bool isRelative;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal TweenCallback onKill;
        internal Sequence sequenceParent;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isBackwards;
        internal bool isComplete;
        internal bool rendered;
        internal float fullPosition;

        internal float FullDuration
        {
            get
            {
                if (duration <= 0f)
                {
                    return 0f;
                }
                return loops < 0 ? float.PositiveInfinity : duration * loops;
            }
        }

        // Moves the tween inside one loop from local position a to b (positions already mirrored for yoyo loops).
        internal abstract void Render(float a, float b, bool withCallbacks);

        internal void Goto(float to, bool withCallbacks)
        {
            float full = FullDuration;
            to = Math.Clamp(to, 0f, full);
            float from = fullPosition;
            fullPosition = to;
            bool wasComplete = isComplete;
            isComplete = to >= full && loops >= 0;
            if (duration <= 0f)
            {
                Render(0f, 0f, withCallbacks);
            }
            else
            {
                int fromLoop = LoopOf(from);
                int toLoop = LoopOf(to);
                if (fromLoop == toLoop)
                {
                    Render(Local(from, fromLoop), Local(to, toLoop), withCallbacks);
                }
                else
                {
                    int step = toLoop > fromLoop ? 1 : -1;
                    Render(Local(from, fromLoop), step > 0 ? CycleEnd(fromLoop) : CycleStart(fromLoop), withCallbacks);
                    for (int loop = fromLoop + step; active; loop += step)
                    {
                        if (loopType == LoopType.Restart)
                        {
                            Render(step > 0 ? duration : 0f, step > 0 ? 0f : duration, false);
                            if (step > 0)
                            {
                                rendered = false;
                            }
                        }
                        float enter = step > 0 ? CycleStart(loop) : CycleEnd(loop);
                        float leave = loop == toLoop ? Local(to, loop) : (step > 0 ? CycleEnd(loop) : CycleStart(loop));
                        Render(enter, leave, withCallbacks);
                        if (loop == toLoop)
                        {
                            break;
                        }
                    }
                }
            }
            if (!active || fullPosition != to)
            {
                return;
            }
            if (to <= 0f && from > 0f)
            {
                rendered = false;
            }
            onUpdate?.Invoke();
            if (isComplete && !wasComplete && active && fullPosition == to)
            {
                onComplete?.Invoke();
            }
        }

        private int LoopOf(float p)
        {
            int loop = (int)Math.Floor(p / duration);
            return loops > 0 && loop >= loops ? loops - 1 : loop;
        }

        private bool Mirrored(int loop)
        {
            return loopType == LoopType.Yoyo && (loop & 1) == 1;
        }

        private float Local(float p, int loop)
        {
            float x = p - loop * duration;
            return Mirrored(loop) ? duration - x : x;
        }

        private float CycleStart(int loop)
        {
            return Mirrored(loop) ? duration : 0f;
        }

        private float CycleEnd(int loop)
        {
            return Mirrored(loop) ? 0f : duration;
        }

        internal void Advance(float deltaTime)
        {
            if (!isPlaying)
            {
                return;
            }
            deltaTime *= timeScale;
            if (!isBackwards && elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                {
                    return;
                }
                deltaTime = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            Goto(fullPosition + (isBackwards ? -deltaTime : deltaTime), true);
            if (!active)
            {
                return;
            }
            if (isBackwards ? fullPosition <= 0f : isComplete)
            {
                isPlaying = false;
                if (!isBackwards && autoKill)
                {
                    Kill();
                }
            }
        }

        internal void CompleteNow(bool withCallbacks)
        {
            if (!active || isComplete || loops < 0)
            {
                return;
            }
            elapsedDelay = delay;
            Goto(FullDuration, withCallbacks);
            isPlaying = false;
            if (active && autoKill)
            {
                Kill();
            }
        }

        internal void Kill()
        {
            if (!active)
            {
                return;
            }
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
            onKill?.Invoke();
            KillChildren();
        }

        internal virtual void KillChildren()
        {
        }

        internal void Restart()
        {
            if (fullPosition > 0f)
            {
                Goto(0f, false);
            }
            rendered = false;
            isComplete = false;
            isBackwards = false;
            elapsedDelay = 0f;
            isPlaying = true;
        }
    }

    public abstract class Tweener : Tween
    {
        internal bool started;

        internal abstract void Startup();

        internal abstract void MakeFrom();

        internal abstract void Apply(float fraction);

        internal override void Render(float a, float b, bool withCallbacks)
        {
            rendered = true;
            // When the Unity target is destroyed, this stub skips the value update and leaves the
            // tween running, while DOTween in safe mode kills such a tween.
            if (target is UnityEngine.Object o && o == null)
            {
                return;
            }
            if (!started)
            {
                Startup();
            }
            Apply(duration > 0f ? EaseCurves.Evaluate(ease, b / duration, overshoot) : 1f);
        }
    }

    internal sealed class TweenerOf<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        private readonly Func<T, T, T> pathEnd;
        private T startValue;
        private T endValue;

        public TweenerOf(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> pathEnd = null)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.add = add;
            this.pathEnd = pathEnd;
        }

        internal override void Startup()
        {
            started = true;
            startValue = getter();
            if (isRelative)
            {
                endValue = add(startValue, endValue);
            }
            if (pathEnd != null)
            {
                endValue = pathEnd(startValue, endValue);
            }
        }

        internal override void MakeFrom()
        {
            started = true;
            T current = getter();
            startValue = isRelative ? add(current, endValue) : endValue;
            endValue = pathEnd != null ? pathEnd(startValue, current) : current;
            setter(startValue);
        }

        internal override void Apply(float fraction)
        {
            setter(lerp(startValue, endValue, fraction));
        }
    }
}
