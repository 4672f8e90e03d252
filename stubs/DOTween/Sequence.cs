// Stand-in for DOTween's Sequence: a timeline of nested tweens and callbacks placed at positions.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// Items stay sorted by start time, with ties in insertion order. Insert pulls a tween out of
    /// TweenManager, folds its delay into its start and stops its own playing, so only Render
    /// drives it. A forward move from a to b fires callbacks starting in (a, b], or in [a, b] on
    /// the first render, and seeks each reached child to b minus its start, clamped to its length;
    /// a backward move walks the items in reverse.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastInsert;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(lastInsert, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            TweenManager.Remove(t);
            t.sequenceParent = this;
            atPosition += t.delay;
            t.delay = 0f;
            t.elapsedDelay = 0f;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            t.autoKill = false;
            t.isPlaying = false;
            Add(new Item { start = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastInsert = duration;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return InsertCallback(duration, callback);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            Add(new Item { start = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        private void Add(Item item)
        {
            lastInsert = item.start;
            int i = items.Count;
            while (i > 0 && items[i - 1].start > item.start)
            {
                i--;
            }
            items.Insert(i, item);
        }

        internal override void Render(float a, float b, bool withCallbacks)
        {
            bool fresh = !rendered;
            rendered = true;
            if (b >= a)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    Item item = items[i];
                    if (item.start > b)
                    {
                        break;
                    }
                    if (item.callback != null)
                    {
                        if (withCallbacks && (fresh ? item.start >= a : item.start > a))
                        {
                            item.callback();
                        }
                        continue;
                    }
                    float full = item.tween.FullDuration;
                    if (fresh || item.start + full >= a)
                    {
                        item.tween.Goto(Math.Clamp(b - item.start, 0f, full), withCallbacks);
                    }
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    Item item = items[i];
                    if (item.start > a)
                    {
                        continue;
                    }
                    if (item.callback != null)
                    {
                        if (withCallbacks && item.start >= b && item.start < a)
                        {
                            item.callback();
                        }
                        continue;
                    }
                    float full = item.tween.FullDuration;
                    if (item.start + full >= b)
                    {
                        item.tween.Goto(Math.Clamp(b - item.start, 0f, full), withCallbacks);
                    }
                }
            }
        }

        internal override void KillChildren()
        {
            foreach (Item item in items)
            {
                item.tween?.Kill();
            }
        }
    }
}
