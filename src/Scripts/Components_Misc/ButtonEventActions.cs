/*
 * Passes pointer events on as C# events and adds a long press. OnPointerDown stores the press and
 * its time, Update fires OnLongPress once LongPressDuration of unscaled time has passed while the
 * press is held, and the click that ends a long press is dropped.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonEventActions : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	public float LongPressDuration = 0.5f;

	public event Action<PointerEventData> OnEnter;
	public event Action<PointerEventData> OnExit;
	public event Action<PointerEventData> OnDown;
	public event Action<PointerEventData> OnUp;
	public event Action<PointerEventData> OnClick;
	public event Action<PointerEventData> OnLongPress;

	private Selectable selectable;
	private PointerEventData pressed;
	private float pressTime;
	private bool longPressed;

	private void Awake()
	{
		selectable = GetComponent<Selectable>();
	}

	/// <summary>
	/// With no Selectable, the object counts as interactable.
	/// </summary>
	private bool Interactable => selectable == null || selectable.IsInteractable();

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (Interactable) OnEnter?.Invoke(eventData);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Exit and up are passed on even when not interactable, so listeners always hear the end
		// of a hover or press.
		OnExit?.Invoke(eventData);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!Interactable) return;
		pressed = eventData;
		// Unscaled time, so the long press still fires while timeScale is zero.
		pressTime = Time.unscaledTime;
		longPressed = false;
		OnDown?.Invoke(eventData);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		pressed = null;
		OnUp?.Invoke(eventData);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (Interactable && !longPressed && eventData.button == PointerEventData.InputButton.Left)
		{
			OnClick?.Invoke(eventData);
		}
		// Clears the flag so the next press starts clean.
		longPressed = false;
	}

	private void Update()
	{
		if (pressed != null && !longPressed && Time.unscaledTime - pressTime >= LongPressDuration)
		{
			longPressed = true;
			OnLongPress?.Invoke(pressed);
		}
	}
}
