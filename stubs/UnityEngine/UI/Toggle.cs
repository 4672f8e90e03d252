// Stand-in for UnityEngine.UI.Toggle and ToggleGroup: an on/off switch flipped by a click or a submit, reporting each change,
// and a group that keeps at most one of its active toggles on (and one always on).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool on;
        private ToggleGroup toggleGroup;

        protected Toggle()
        {
        }

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get { return on; }
            set { Set(value, true); }
        }

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                toggleGroup?.Unregister(this);
                toggleGroup = value;
                if (value != null)
                {
                    value.Register(this);
                    if (on && InActiveGroup())
                    {
                        value.NotifyToggleOn(this);
                    }
                }
            }
        }

        protected override void OnEnable()
        {
            group = toggleGroup;
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        private bool InActiveGroup()
        {
            return toggleGroup != null && toggleGroup.isActiveAndEnabled && IsActive();
        }

        private void Set(bool value, bool notify)
        {
            if (on == value)
            {
                return;
            }
            // Unity skips this refusal when the group's allowSwitchOff is set, but this stub has
            // no such switch, so the last toggle that is on in an active group stays on.
            if (!value && InActiveGroup() && !toggleGroup.AnyOtherToggleOn(this))
            {
                return;
            }
            // Unity also fades the toggle's checkmark graphic in or out at this point; this stub
            // keeps only the flag.
            on = value;
            if (on && InActiveGroup())
            {
                toggleGroup.NotifyToggleOn(this, notify);
            }
            if (notify)
            {
                onValueChanged.Invoke(on);
            }
        }

        private void Flip()
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Flip();
            }
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Flip();
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized]
        private readonly List<Toggle> toggles = new List<Toggle>();

        protected ToggleGroup()
        {
        }

        internal void Register(Toggle toggle)
        {
            if (!toggles.Contains(toggle))
            {
                toggles.Add(toggle);
            }
        }

        internal void Unregister(Toggle toggle)
        {
            toggles.Remove(toggle);
        }

        internal bool AnyOtherToggleOn(Toggle toggle)
        {
            return toggles.Exists(t => t != toggle && t.isOn && t.IsActive());
        }

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle other in toggles.ToArray())
            {
                if (other == toggle || !other.IsActive())
                {
                    continue;
                }
                if (sendCallback)
                {
                    other.isOn = false;
                }
                else
                {
                    other.SetIsOnWithoutNotify(false);
                }
            }
        }
    }
}
