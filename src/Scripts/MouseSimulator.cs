/*
 * Each call builds fresh PointerEventData for the current EventSystem. ExecuteEvents.Execute sends
 * it to the target alone, not to its parents. Its button defaults to left, which the left-button
 * checks of ButtonEventActions accept. The click methods are coroutines for StartCoroutine, and
 * their waits use real time, so timeScale does not stretch them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

// Sends the pointer events of a mouse to a UI object, so that keys can hover and press buttons as the mouse does.
public static class MouseSimulator
{
	public static void SimulatePointerEnter(GameObject target) {
		ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
	}

	public static void SimulatePointerExit(GameObject target) {
		ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
	}

	/// <summary>
	/// The click acts at once, and the button then shows as pressed for the delay before the up.
	/// </summary>
	public static IEnumerator SimulateClickBeforeDelay(GameObject target, float delay = 0.1f) {
		var eventData = new PointerEventData(EventSystem.current);
		ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerDownHandler);
		ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerClickHandler);
		yield return new WaitForSecondsRealtime(delay);
		ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerUpHandler);
	}

	/// <summary>
	/// The click comes only after the hold and the up. A delay of at least LongPressDuration makes
	/// ButtonEventActions fire OnLongPress and drop this click.
	/// </summary>
	public static IEnumerator SimulateClickAfterDelay(GameObject target, float delay) {
		var eventData = new PointerEventData(EventSystem.current);
		ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerDownHandler);
		yield return new WaitForSecondsRealtime(delay);
		ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerUpHandler);
		ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerClickHandler);
	}
}
