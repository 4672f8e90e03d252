/*
 * Each flute index gets its own child AudioSource, made on first use, and at most one fade
 * coroutine. Play and FinishNote stop the voice's running fade before starting theirs. playVoice
 * fades in and, for a set duration, waits and then releases. releaseVoice waits, fades to zero and
 * stops. SetSilence cuts every voice at once. Fades and waits use scaled time, so they pause when
 * timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Plays the recorder's sampled notes ("Sounds/Flute Notes/<note>") for the on-screen note buttons: one voice per note, faded in and out.
public class RecorderSoundsPlayer : MonoBehaviour
{
    private const string SoundsPath = "Sounds/Flute Notes/";

    /// <summary>
    /// startTime is the Time.time of the last Play, which FinishNote uses; fade is the running
    /// coroutine, or null when there is none.
    /// </summary>
    private class Voice
    {
        public AudioSource source;
        public float startTime;
        public Coroutine fade;
    }

    private readonly Dictionary<int, Voice> voices = new Dictionary<int, Voice>();

    // A negative duration holds the note (looping) until FinishNote; otherwise it finishes by itself, fading out over fadeOut.
    public void Play(int fluteIndex, float duration, float volume, float fadeIn, float fadeOut)
    {
        Voice voice = getVoice(fluteIndex);
        // Without this, an older release could still fade out the new note.
        stopFade(voice);
        voice.startTime = Time.time;
        voice.source.loop = duration < 0f;
        // The note starts silent, and the fade-in raises it to volume.
        voice.source.volume = 0f;
        voice.source.Play();
        voice.fade = StartCoroutine(playVoice(voice, volume, fadeIn, duration, fadeOut));
    }

    // The note sounds at least minimumDuration from its start and delay from now, then fades out over fadeOut.
    public void FinishNote(int fluteIndex, float minimumDuration, float delay, float fadeOut)
    {
        // Unknown voices and voices already stopped are ignored.
        if (voices.TryGetValue(fluteIndex, out Voice voice) && voice.source.isPlaying)
        {
            stopFade(voice);
            // With minimumDuration 0.3, a note played 0.1 s ago and delay 0.05, the wait is
            // Max(0.05, 0.2) = 0.2.
            float wait = Mathf.Max(delay, minimumDuration - (Time.time - voice.startTime));
            voice.fade = StartCoroutine(releaseVoice(voice, wait, fadeOut));
        }
    }

    public void FinishAllNotes(float minimumDuration, float delay, float fadeOut)
    {
        // FinishNote does not add or remove keys, so the dictionary does not change while it is
        // enumerated here.
        foreach (int fluteIndex in voices.Keys)
        {
            FinishNote(fluteIndex, minimumDuration, delay, fadeOut);
        }
    }

    public void SetSilence()
    {
        foreach (Voice voice in voices.Values)
        {
            stopFade(voice);
            // Stops without a fade; the volume stays as it is until the next Play sets it to zero.
            voice.source.Stop();
        }
    }

    private Voice getVoice(int fluteIndex)
    {
        if (!voices.TryGetValue(fluteIndex, out Voice voice))
        {
            var voiceObject = new GameObject("Recorder Note " + fluteIndex);
            // Parented without keeping world position, so the voice is destroyed along with this
            // object.
            voiceObject.transform.SetParent(transform, false);
            voice = new Voice { source = voiceObject.AddComponent<AudioSource>() };
            voice.source.playOnAwake = false;
            // The clip is loaded once per index, from the path ending in the name
            // Flute.FluteIndexToName returns.
            voice.source.clip = Resources.Load<AudioClip>(SoundsPath + Flute.FluteIndexToName(fluteIndex, true, '#'));
            voices[fluteIndex] = voice;
        }
        return voice;
    }

    private void stopFade(Voice voice)
    {
        if (voice.fade != null)
        {
            StopCoroutine(voice.fade);
            voice.fade = null;
        }
    }

    private IEnumerator playVoice(Voice voice, float volume, float fadeIn, float duration, float fadeOut)
    {
        yield return fadeVolume(voice.source, volume, fadeIn);
        if (duration >= 0f)
        {
            // The duration counts from the start, fade-in included: duration 1 with fadeIn 0.2
            // holds 0.8 s before fading out. A fade-in longer than the duration leaves no hold.
            yield return new WaitForSeconds(Mathf.Max(0f, duration - fadeIn));
            yield return releaseVoice(voice, 0f, fadeOut);
        }
        // A looping note reaches this point at full volume and sounds until FinishNote or
        // SetSilence.
        voice.fade = null;
    }

    private IEnumerator releaseVoice(Voice voice, float wait, float fadeOut)
    {
        if (wait > 0f)
        {
            yield return new WaitForSeconds(wait);
        }
        yield return fadeVolume(voice.source, 0f, fadeOut);
        voice.source.Stop();
        voice.fade = null;
    }

    private static IEnumerator fadeVolume(AudioSource source, float target, float duration)
    {
        float start = source.volume;
        // A duration of zero or less skips the loop and jumps straight to the target. Halfway
        // through a 0.5 s fade from 0 to 1, t = 0.25 gives a volume of 0.5.
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            source.volume = Mathf.Lerp(start, target, t / duration);
            yield return null;
        }
        // The last frame's step can fall short of the target, so the target is set exactly.
        source.volume = target;
    }
}
