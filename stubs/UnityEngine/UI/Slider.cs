// Stand-in for UnityEngine.UI.Slider: a value kept within minValue..maxValue (whole when wholeNumbers), reporting each change.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float min;
        private float max = 1f;
        private bool whole;
        private float current;

        protected Slider()
        {
        }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get { return min; }
            set
            {
                min = value;
                Set(current, true);
            }
        }

        public float maxValue
        {
            get { return max; }
            set
            {
                max = value;
                Set(current, true);
            }
        }

        public bool wholeNumbers
        {
            get { return whole; }
            set
            {
                whole = value;
                Set(current, true);
            }
        }

        public virtual float value
        {
            get { return current; }
            set { Set(value, true); }
        }

        public virtual void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, min, max);
            if (whole)
            {
                v = System.MathF.Round(v);
            }
            if (v == current)
            {
                return;
            }
            // Unity also moves the slider's fill and handle rects at this point; this stub only
            // stores the value.
            current = v;
            if (notify)
            {
                onValueChanged.Invoke(v);
            }
        }
    }
}
