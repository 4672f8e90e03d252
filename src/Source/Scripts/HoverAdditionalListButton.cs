/*
 * Slides a purchase info panel in and out on hover. Start shows the panel and hides it after 4
 * seconds. Entering cancels the pending hide and shows it, and leaving hides it after 1 second.
 * Coroutines run on CoroutineTarget, which defaults to this object, so StopAllCoroutines also
 * stops any other coroutines that object runs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class HoverAdditionalListButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public RectTransform NewPurchaseInformationParent;
	public HoverAdditionalListButton CoroutineTarget;

    private const float hidePurchaseInformationDuration = 0.5f;


    private void Start() {
		if (CoroutineTarget == null) {
			CoroutineTarget = this;
		}
		if (CoroutineTarget.isActiveAndEnabled) {
			showPurchaseInformation();
			CoroutineTarget.StopAllCoroutines();
			CoroutineTarget.StartCoroutine(WaitTimeToHidePurchaseInformation());
        }
    }


    private IEnumerator WaitTimeToHidePurchaseInformation(float time=4) {
		yield return new WaitForSeconds(time);
		hidePurchaseInformation();
	}

	public void hidePurchaseInformation()
	{
		// Hiding moves the panel right by its own width; showing returns it to x 0.
		NewPurchaseInformationParent.DOAnchorPosX(NewPurchaseInformationParent.rect.width, hidePurchaseInformationDuration);
	}

	public void showPurchaseInformation() {
		NewPurchaseInformationParent.DOAnchorPosX(0, hidePurchaseInformationDuration);
	}

	public void OnPointerEnter(PointerEventData eventData) {
		if (CoroutineTarget.isActiveAndEnabled) {
			CoroutineTarget.StopAllCoroutines();
		}
		showPurchaseInformation();
	}

	public void OnPointerExit(PointerEventData eventData) {
		if (CoroutineTarget.isActiveAndEnabled) {
			CoroutineTarget.StartCoroutine(WaitTimeToHidePurchaseInformation(1));
		}
	}
}
