/*
 * Slides a background and recolours sprites as the song advances, both driven by the fraction of
 * song time played, taken from the GameController's time event. The background's local Y is
 * interpolated from its starting Y to finalSlidingBackgroundY.
 */
using UnityEngine;

public class GameTimeOfDay : MonoBehaviour
{

	[SerializeField] private GameController gamePlayer;
	[SerializeField] private Transform slidingTransform;
	[SerializeField] private Transform timeOfDayObjectsParent;
	[SerializeField] private float finalSlidingBackgroundY;

	private GameTimeOfDayColors[] timeOfDayObjects;

	private float slidingBackgroundStartY;

	private void Awake()
	{
		gamePlayer.OnTimeUpdate += OnTimeUpdate;
	}

	private void OnDestroy()
	{
		gamePlayer.OnTimeUpdate -= OnTimeUpdate;
	}

	private void Start()
	{
		slidingBackgroundStartY = slidingTransform.localPosition.y;
		// Includes inactive children, so sprites hidden at start are still recoloured.
		timeOfDayObjects = timeOfDayObjectsParent.gameObject.GetComponentsInChildren<GameTimeOfDayColors>(true);
	}

	private void OnTimeUpdate(float time, float totalTime)
	{
		// Clamped, so times before the start or past the end hold the first or final look.
		var ratio = Mathf.Clamp01(time / totalTime);

		var newSlidingBackgroundY = Mathf.Lerp(slidingBackgroundStartY, finalSlidingBackgroundY, ratio);
		slidingTransform.SetLocalPositionY(newSlidingBackgroundY);

		foreach(var timeOfDayObject in timeOfDayObjects) {
			timeOfDayObject.UpdateColor(ratio);
		}
	}
}
