/*
 * Keeps this object's AudioSource mute flag matching the shared backing mute setting: it applies
 * the current value on start and follows every later change.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BackingAudioInstance : MonoBehaviour
{
	private void Start()
	{
		AudioOverlord.RegisterOnSetMuteBacking(setMuteBacking);
		setMuteBacking(AudioOverlord.MuteBacking);
	}

	private void OnDestroy()
	{
		AudioOverlord.DeregisterOnSetMuteBacking(setMuteBacking);
	}

	private void setMuteBacking(bool mute)
	{
		GetComponent<AudioSource>().mute = mute;
	}
}
