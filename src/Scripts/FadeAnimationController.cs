/*
 * On Awake, makes the attached graphic blink forever: fade in 0.4 s, hold 0.3 s, fade out 0.4 s, a
 * 1.1 s cycle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class FadeAnimationController : MonoBehaviour {
	private const float durationFadeIcon = 0.4f;
	private const float interval = 0.3f;
	
	
	private void Awake(){
		Graphic iconGraphic = GetComponent<Graphic>();
		AnimateIcon(iconGraphic);
	}

	private void AnimateIcon(Graphic iconGraphic){
		Sequence iconFadeInSequence = DOTween.Sequence();
		// Starts invisible, so the first frame doesn't flash.
		iconGraphic.SetAlpha(0f);
		iconFadeInSequence
			.Append(iconGraphic.DOFade(1f, durationFadeIcon))
			.AppendInterval(interval)
			.Append(iconGraphic.DOFade(0f, durationFadeIcon))
			.SetLoops(-1);
	}
}
