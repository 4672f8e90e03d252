/*
 * Keeps this object's AudioSource mute flag matching the shared melody mute setting: it applies
 * the current value on start and follows every later change.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MelodyAudioInstance : MonoBehaviour
{
	
	private void Start()
	{
		AudioOverlord.RegisterOnSetMuteMelody(setMuteMelody);
		setMuteMelody(AudioOverlord.MuteMelody);
	}

	private void OnDestroy()
	{
		AudioOverlord.DeregisterOnSetMuteMelody(setMuteMelody);
	}

	private void setMuteMelody(bool mute)
	{
		GetComponent<AudioSource>().mute = mute;
	}
}
