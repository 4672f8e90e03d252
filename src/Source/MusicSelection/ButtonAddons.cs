/*
 * On hover, it shows the Tooltip and scales up with a DOTween tween; on exit, it hides the tooltip
 * and scales back. On click, it plays ClickSound at the volume that
 * ButtonAddonsConfiguration.GetSoundsVolume gives.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonAddons : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	public bool EnableTooltip = true;
	public bool EnableAnimation = true;
	public GameObject Tooltip;
	public AudioClip ClickSound;
	public float HoverScale = 1.05f;
	public float AnimationDuration = 0.15f;

	private Vector3 originalScale;
	private Tweener scaleTween;

	private void Awake()
	{
		// Every tween scales from and back to this scale captured at Awake.
		originalScale = transform.localScale;
		if (Tooltip != null) Tooltip.SetActive(false);
	}

	private bool Interactable
	{
		get
		{
			// The Selectable is looked up on each check; with none, the object counts as
			// interactable.
			Selectable selectable = GetComponent<Selectable>();
			return selectable == null || selectable.IsInteractable();
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!Interactable) return;
		if (EnableTooltip && Tooltip != null) Tooltip.SetActive(true);
		if (EnableAnimation)
		{
			// Kills any running tween so two tweens do not fight over the scale.
			scaleTween?.Kill();
			scaleTween = transform.DOScale(originalScale * HoverScale, AnimationDuration);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// The tooltip is hidden even when the button is not interactable.
		if (Tooltip != null) Tooltip.SetActive(false);
		// The scale goes back only if a tween has been made, so a button that never animated is
		// left as it is.
		if (scaleTween != null)
		{
			scaleTween.Kill();
			scaleTween = transform.DOScale(originalScale, AnimationDuration);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!Interactable || ClickSound == null) return;
		// With no volume delegate set, the sound plays at full volume; zero or less plays nothing.
		float volume = ButtonAddonsConfiguration.GetSoundsVolume != null ? ButtonAddonsConfiguration.GetSoundsVolume() : 1f;
		if (volume <= 0) return;
		AudioSource source = GetComponent<AudioSource>();
		// The AudioSource is added on the first click and reused after that.
		if (source == null) source = gameObject.AddComponent<AudioSource>();
		source.PlayOneShot(ClickSound, volume);
	}
}
