// Stand-in for Unity's legacy Animation and AnimationState: a list of states (nothing is animated).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> states = new List<AnimationState>();

        public bool Play()
        {
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState state in states)
            {
                state.normalizedTime = 0f;
            }
        }

        public IEnumerator GetEnumerator() => states.GetEnumerator();
    }

    public class AnimationState
    {
        public float normalizedTime { get; set; }
    }
}
