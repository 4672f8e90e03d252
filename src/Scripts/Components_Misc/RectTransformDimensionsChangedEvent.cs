/*
 * Forwards UIBehaviour's dimension-change callback, in edit mode too, as a UnityEvent carrying
 * this object's RectTransform.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Non-generic subclass so Unity can serialize the event and show it in the Inspector.
/// </summary>
[System.Serializable]
public class UnityEventRectTransform : UnityEvent<RectTransform>
{ }

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class RectTransformDimensionsChangedEvent : UIBehaviour
{
	[HideInInspector]
	private RectTransform _rectTransform;

	public UnityEventRectTransform OnRectTransformDimensionsChanged;

	private RectTransform RectTransform
	{
		get
		{
			if (_rectTransform == null)
			{
                _rectTransform = GetComponent<RectTransform>();
			}

			return _rectTransform;
		}
	}

	protected override void OnRectTransformDimensionsChange()
	{
		OnRectTransformDimensionsChanged?.Invoke(RectTransform);
	}
}
