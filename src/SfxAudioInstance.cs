/*
 * Keeps this object's AudioSource mute flag matching the shared sound-effect mute setting: it
 * applies the current value on start and follows later changes.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SfxAudioInstance : MonoBehaviour
{
	private void Start()
	{
		AudioOverlord.RegisterOnSetMuteSfx(setMuteSfx);
		setMuteSfx(AudioOverlord.MuteSfx);
	}

	private void OnDestroy()
	{
		AudioOverlord.DeregisterOnSetMuteSfx(setMuteSfx);
	}

	private void setMuteSfx(bool mute)
	{
		GetComponent<AudioSource>().mute = mute;
	}
}
