using UnityEngine.Events;
using UnityEngine.EventSystems;

public static class EventTriggerExtensions
{
    // Adds an entry for that event type that calls the listener only for the left pointer button.
    public static void AddListenerForLeftButton(this EventTrigger trigger, EventTriggerType eventType, UnityAction<PointerEventData> listener)
    {
        var entry = new EventTrigger.Entry { eventID = eventType };
        entry.callback.AddListener(data =>
        {
            if (data is PointerEventData pointerData && pointerData.button == PointerEventData.InputButton.Left)
            {
                listener(pointerData);
            }
        });
        trigger.triggers.Add(entry);
    }
}
