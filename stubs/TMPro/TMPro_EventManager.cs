// Stand-in for TextMesh Pro's TMPro_EventManager and FastAction: the event raised when a text object's content changes.
using System;
using System.Collections.Generic;

namespace TMPro
{
    public class FastAction<A>
    {
        private readonly List<Action<A>> actions = new List<Action<A>>();

        public void Add(Action<A> rhs)
        {
            // A duplicate is kept and called twice; TextMesh Pro's FastAction ignores it.
            actions.Add(rhs);
        }

        public void Remove(Action<A> rhs)
        {
            actions.Remove(rhs);
        }

        public void Call(A a)
        {
            foreach (Action<A> action in actions.ToArray())
            {
                action(a);
            }
        }
    }

    public static class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();
    }
}
