// Stand-in for TextMesh Pro's TMP_Dropdown: a list of options and the chosen index, reporting each change
// (nothing is shown; the host sets value).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Setting value clamps it to the options and reports it through onValueChanged;
    /// RefreshShownValue does nothing here, unlike TextMesh Pro, which redraws the caption.
    /// </summary>
    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int index;

        protected TMP_Dropdown()
        {
        }

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get { return index; }
            set
            {
                if (value == index || options.Count == 0)
                {
                    return;
                }
                index = System.Math.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(index);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            index = 0;
        }

        public void RefreshShownValue()
        {
        }
    }
}
