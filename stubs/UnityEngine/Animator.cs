// Stand-in for Unity's Animator: remembers the state played and the triggers set, and advances the state's normalized time (one second per cycle);
// sends the Animation Events given to it as time passes.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly HashSet<string> triggers = new HashSet<string>();
        private string stateName;
        private float normalizedTime;

        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            this.stateName = stateName;
            this.normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void Update(float deltaTime)
        {
            normalizedTime += deltaTime * speed;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(stateName, normalizedTime);
        }

        // The Animation Events of the clip that the controller plays from the start (Unity keeps them in the clip, set here by the layout):
        // once the enabled animator's time passes one, it is sent, as Unity sends it, to the components of this GameObject with that method.
        public AnimationEvent[] events = new AnimationEvent[0];
        private float eventTime;
        private int nextEvent;

        private void LateUpdate()
        {
            eventTime += Time.deltaTime * speed;
            for (; nextEvent < events.Length && events[nextEvent].time <= eventTime; nextEvent++)
            {
                AnimationEvent e = events[nextEvent];
                foreach (MonoBehaviour target in GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = target.GetType().GetMethod(e.functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (m == null)
                    {
                        continue;
                    }
                    ParameterInfo[] p = m.GetParameters();
                    Type t = p.Length == 0 ? null : p[0].ParameterType;
                    object arg = t == null ? null : t == typeof(string) ? e.stringParameter : t == typeof(float) ? e.floatParameter
                        : t.IsEnum ? Enum.ToObject(t, e.intParameter) : t == typeof(AnimationEvent) ? e : (object)e.intParameter;
                    m.Invoke(target, t == null ? null : new[] { arg });
                }
            }
        }
    }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
    }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;

        internal AnimatorStateInfo(string stateName, float normalizedTime)
        {
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        public bool IsName(string name) => name != null && name == stateName;
    }
}
