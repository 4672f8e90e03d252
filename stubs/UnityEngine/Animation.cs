// Stand-in for Unity's legacy Animation and AnimationState: a list of states and a playing flag (nothing is animated).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> states = new List<AnimationState>();

        public bool isPlaying { get; private set; }

        public bool Play()
        {
            isPlaying = true;
            return true;
        }

        public void Stop()
        {
            isPlaying = false;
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
