/*
 * StartListening first cancels any earlier session, then a coroutine waits for the first recorded
 * samples and either gives the looping one-second clip to the AudioSource or reports an error.
 * While listening and not paused, Update pulls playback back to the recording when it lags and
 * then raises OnUpdate. Pausing and resuming act only on a running session, and StopListening also
 * cancels a start that is still waiting.
 */
using System;
using System.Collections;
using UnityEngine;

// Opens a microphone (the device named, or the default one), plays it through its AudioSource
// and raises OnUpdate every frame while listening, so that the source's output can be analysed.
[RequireComponent(typeof(AudioSource))]
public class MicrophoneManager : MonoBehaviour
{
    /// <summary>
    /// Microphone.Start records into a looping clip this long, so the write position wraps back to
    /// 0 after each second of samples.
    /// </summary>
    private const int ClipLengthSeconds = 1;
    /// <summary>
    /// This is the lag allowed before keepUpWithMicrophone jumps ahead; at 48000 Hz it is 4800
    /// samples.
    /// </summary>
    private const float MaxLatencySeconds = 0.1f;

    /// <summary>
    /// Starts with an empty handler so Update can raise it when nothing has subscribed.
    /// </summary>
    public event Action OnUpdate = () => { };

    public AudioSource AudioSource { get; private set; }

    private string device;
    private bool isListening;
    private bool isPaused;
    /// <summary>
    /// Handle of a start that is still waiting for the microphone; it is null once that coroutine
    /// has finished, whether it succeeded or failed.
    /// </summary>
    private Coroutine starting;

    private void Awake()
    {
        AudioSource = GetComponent<AudioSource>();
    }

    private void OnDestroy()
    {
        // device is null for the default microphone, and Unity's Microphone calls take null to
        // mean that device.
        if (Microphone.IsRecording(device))
        {
            Microphone.End(device);
        }
    }

    // onError gets the reason when there is no microphone or it has not started recording within maxWaitSeconds.
    public void StartListening(string deviceName, Action onStarted, Action<string> onError, int maxWaitSeconds)
    {
        // Ends any current recording and any pending start first, so two sessions never run at
        // once.
        StopListening();
        starting = StartCoroutine(startListening(deviceName, onStarted, onError, maxWaitSeconds));
    }

    public void PauseListening()
    {
        if (isListening && !isPaused)
        {
            isPaused = true;
            AudioSource.Pause();
        }
    }

    public void ResumeListening()
    {
        if (isListening && isPaused)
        {
            isPaused = false;
            // The microphone kept recording while paused, so playback restarts at its current
            // write position instead of replaying older samples.
            AudioSource.timeSamples = Microphone.GetPosition(device);
            AudioSource.UnPause();
        }
    }

    public void StopListening()
    {
        if (starting != null)
        {
            StopCoroutine(starting);
            starting = null;
        }
        if (isListening)
        {
            AudioSource.Stop();
            AudioSource.clip = null;
        }
        // This is checked apart from isListening because a recording already exists while the
        // start coroutine waits, and stopping that coroutine alone would leave the recording
        // running.
        if (Microphone.IsRecording(device))
        {
            Microphone.End(device);
        }
        isListening = false;
        isPaused = false;
    }

    private IEnumerator startListening(string deviceName, Action onStarted, Action<string> onError, int maxWaitSeconds)
    {
        if (Microphone.devices.Length == 0)
        {
            // Cleared before the callback, so that a StartListening called from onError keeps the
            // handle of its own new start.
            starting = null;
            onError("No microphone found");
            yield break;
        }

        // A name not found in Microphone.devices, null included, falls back to null, the default
        // device.
        device = Array.IndexOf(Microphone.devices, deviceName) >= 0 ? deviceName : null;
        AudioClip clip = Microphone.Start(device, true, ClipLengthSeconds, AudioSettings.outputSampleRate);
        float waited = 0f;
        // Waits until the first samples land, counting unscaled time so that a zero timeScale
        // cannot stall the wait; with maxWaitSeconds 0 the loop is skipped and the check below
        // decides at once.
        while (clip != null && Microphone.GetPosition(device) <= 0 && waited < maxWaitSeconds)
        {
            waited += Time.unscaledDeltaTime;
            yield return null;
        }

        // Cleared before onStarted or onError, for the same reason as the early exit above.
        starting = null;
        if (clip == null || Microphone.GetPosition(device) <= 0)
        {
            // Ends the recording that never produced samples before reporting the failure.
            Microphone.End(device);
            onError("The microphone did not start: " + (device ?? "default device"));
            yield break;
        }

        AudioSource.clip = clip;
        AudioSource.loop = true;
        // The source loops over the same circular clip and starts at the write head, so it plays
        // the newest samples.
        AudioSource.timeSamples = Microphone.GetPosition(device);
        AudioSource.Play();
        isListening = true;
        onStarted();
    }

    private void Update()
    {
        if (!isListening || isPaused)
        {
            return;
        }

        keepUpWithMicrophone();
        OnUpdate();
    }

    // The source falls behind the recording while the audio is paused (AudioListener.pause): bring it back to the newest samples.
    private void keepUpWithMicrophone()
    {
        int position = Microphone.GetPosition(device);
        int samples = AudioSource.clip.samples;
        // Adding samples before % keeps the result in 0..samples-1, since C#'s % keeps the sign of
        // the left operand; e.g. samples 48000, position 1000 and timeSamples 47000 give 2000
        // samples of lag, about 0.04 s, which is below the 4800 limit.
        int lag = (position - AudioSource.timeSamples + samples) % samples;
        if (lag > MaxLatencySeconds * AudioSource.clip.frequency)
        {
            AudioSource.timeSamples = position;
        }
    }
}
