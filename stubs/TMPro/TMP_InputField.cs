// Stand-in for TextMesh Pro's TMP_InputField: the text (cut to characterLimit), its change and submit events,
// and focus; a pointer press or ActivateInputField focuses it, a submit while focused submits it and ends the edit.
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// The text setter stores null as empty and raises onValueChanged only when the cut text
    /// differs from the stored one. No keys are read here, unlike TextMesh Pro's field, so the text
    /// changes only when code sets it.
    /// </summary>
    public class TMP_InputField : Selectable, ISubmitHandler
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string content = "";

        protected TMP_InputField()
        {
        }

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();

        public int characterLimit { get; set; }

        public bool isFocused { get; private set; }

        public string text
        {
            get { return content; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit)
                {
                    v = v.Substring(0, characterLimit);
                }
                if (v == content)
                {
                    return;
                }
                content = v;
                onValueChanged.Invoke(content);
            }
        }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
            {
                isFocused = true;
                Select();
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            if (!isFocused)
            {
                ActivateInputField();
                return;
            }
            onSubmit.Invoke(content);
            isFocused = false;
        }
    }
}
