/*
 * Base for modal panels loaded from Resources prefabs: Create instantiates one and stores its
 * confirm and cancel callbacks, and Awake fades it in over 0.2 seconds before setting
 * IsInteractive. Confirm and Cancel are ignored until then. Each close clears IsInteractive, stops
 * tweens, fades out unless told not to, destroys the object and runs its callback.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour
{
	private const float AnimationDuration = 0.2f;

	[Header("Dialog")]
	public Image ClickBlocker;
	[SerializeField] private CanvasGroup canvasGroup;

	public event Action OnConfirm;
	public event Action OnEndAnimationAfterConfirm;

	private Action onConfirm;
	private Action onCancel;

	public bool IsInteractive { get; private set; }

	public static Dialog Create(string prefabPath, Action onConfirm = null, Action onCancel = null)
	{
		// Instantiate throws if no prefab exists at the path in a Resources folder, and the next
		// line throws if the prefab root has no Dialog; the generic overload returns null when the
		// component is not a T.
		Dialog dialog = Instantiate(Resources.Load<GameObject>(prefabPath)).GetComponent<Dialog>();
		dialog.onConfirm = onConfirm;
		dialog.onCancel = onCancel;
		return dialog;
	}

	public static T Create<T>(string prefabPath, Action onConfirm = null, Action onCancel = null) where T : Dialog
	{
		return Create(prefabPath, onConfirm, onCancel) as T;
	}

	private void Awake()
	{
		canvasGroup.alpha = 0f;
		canvasGroup.DOFade(1f, AnimationDuration).OnComplete(() => IsInteractive = true);
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	// the callbacks given to Create run once the dialog has closed
	public void Confirm()
	{
		if (!IsInteractive)
		{
			return;
		}

		OnConfirm?.Invoke();
		Close(true, () =>
		{
			onConfirm?.Invoke();
			OnEndAnimationAfterConfirm?.Invoke();
		});
	}

	public void Cancel()
	{
		if (!IsInteractive)
		{
			return;
		}

		Close(true, onCancel);
	}

	public void Close(bool animate = true)
	{
		Close(animate, null);
	}

	private void Close(bool animate, Action onClosed)
	{
		IsInteractive = false;
		// Stopping the fade-in here keeps its OnComplete from setting IsInteractive back to true
		// on a dialog that is closing.
		canvasGroup.DOKill();

		if (!animate)
		{
			// Unity's Destroy takes effect at the end of the frame, so onClosed still runs while
			// the object exists.
			Destroy(gameObject);
			onClosed?.Invoke();
			return;
		}

		canvasGroup.DOFade(0f, AnimationDuration).OnComplete(() =>
		{
			Destroy(gameObject);
			onClosed?.Invoke();
		});
	}
}
