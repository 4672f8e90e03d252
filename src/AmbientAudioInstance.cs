/*
 * Keeps this object's AudioSource mute flag matching the shared ambient mute setting: it applies
 * the current value on start and follows every later change.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AmbientAudioInstance : MonoBehaviour
{
	private void Start()
	{
		AudioOverlord.RegisterOnSetMuteAmbient(setMuteAmbient);
		setMuteAmbient(AudioOverlord.MuteAmbient);
	}

	private void OnDestroy()
	{
		AudioOverlord.DeregisterOnSetMuteAmbient(setMuteAmbient);
	}

	private void setMuteAmbient(bool mute)
	{
		GetComponent<AudioSource>().mute = mute;
	}
}
