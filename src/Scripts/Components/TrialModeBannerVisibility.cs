/*
 * Keeps its GameObject active only while AppFeatures.Full is missing, checking on Awake and after
 * each Userdata save while enabled.
 */
using UnityEngine;

public class TrialModeBannerVisibility : MonoBehaviour
{
	private void Awake()
	{
		UpdateVisibility();
	}

	private void OnEnable()
	{
		Userdata.OnUserdataSaved += UpdateVisibility;
	}

	private void OnDisable()
	{
		Userdata.OnUserdataSaved -= UpdateVisibility;
	}

	private void UpdateVisibility()
	{
		gameObject.SetActive(!Userdata.HasFeature(AppFeatures.Full));
	}
}
