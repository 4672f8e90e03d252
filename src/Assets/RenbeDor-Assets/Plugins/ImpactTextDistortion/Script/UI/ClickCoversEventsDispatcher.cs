/*
 * Raises an OnClickCoverEvent carrying this GameObject whenever the pointer clicks it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickCoversEventsDispatcher : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        Events.Raise(new OnClickCoverEvent
        {
            Obj = gameObject
        });
    }
}
