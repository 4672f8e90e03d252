// Stand-in for Unity's Animator: states and triggers are not played (nothing is animated);
// it sends the Animation Events given to it as time passes.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
        }

        public void SetTrigger(string name)
        {
        }

        /// <summary>
        /// Empty here, so events advance only in LateUpdate; Unity's Update(deltaTime) steps the
        /// animator by that time.
        /// </summary>
        public void Update(float deltaTime)
        {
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
                    object arg = t == null ? null : t.IsEnum ? Enum.ToObject(t, e.intParameter) : e.intParameter;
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
    }
}
