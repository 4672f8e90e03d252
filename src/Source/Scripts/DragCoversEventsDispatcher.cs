/*
 * Forwards UI drag callbacks as global events. Each event carries this GameObject so listeners can
 * tell the source; the pointer data is not passed on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnBeginDragCoversEvent {
	public GameObject Obj;
}

public class OnDragCoversEvent {
	public GameObject Obj;
}

public class OnEndDragCoversEvent {
	public GameObject Obj;
}

public class DragCoversEventsDispatcher : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public void OnBeginDrag (PointerEventData eventData) {
		Events.Raise<OnBeginDragCoversEvent>(new OnBeginDragCoversEvent { Obj = gameObject });
	}

	public void OnDrag (PointerEventData eventData) {
		Events.Raise<OnDragCoversEvent>(new OnDragCoversEvent { Obj = gameObject });
	}

	public void OnEndDrag (PointerEventData eventData) {
		Events.Raise<OnEndDragCoversEvent>(new OnEndDragCoversEvent { Obj = gameObject });
	}
}
