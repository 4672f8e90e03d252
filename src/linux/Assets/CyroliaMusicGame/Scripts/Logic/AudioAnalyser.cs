/*
 * Turns audio from an AudioSource into one note index per Update and raises OnPlayedNote with it.
 * Each Update fills the sample buffers and feeds them to the pitch tracker, whose callback stores
 * the detected note. It then measures amplitude and runs a volume filter that can silence the note
 * or hold the previous one. Initialize must run before Update, and the note resets to silence
 * after each report.
 */
using System;
using PitchTrackerNamespace;
using UnityEngine;

public class AudioAnalyser
{
    protected const int DefaultNSamples = 2048;
    protected const int SpectrumSize = 2048;
    protected const FFTWindow SpectrumWindowType = FFTWindow.Blackman;
    protected const float DbReference = 1f;
    private const int NOTE_INDEX_OF_SILENCE = 0;
    protected AudioSource audioSource;
    protected float[] samples;
    protected float[] rightSamples; 
    protected float[] spectrum;
    protected float[] spectrum1;
    public event Action<int> OnPlayedNote;

    private PitchTracker pitchTracker;
    private int noteIndex;
    private int previousNoteIndex;
    private float highestAmp = Mathf.NegativeInfinity;
    private bool isBelowVolumeThreshold;
    /// <summary>
    /// Notes within this many steps of the previous one count as the same held note.
    /// </summary>
    private int noteIndexDifference = 1;
    private float silenceTimerMax = 2f;
    private float thresholdIncrease = 6f;
    private float silenceTimer;
    private float volumeDecay = -15f;
    private float volumeReductionThreshold;

    public void Initialize(AudioSource audioSource, int outputSampleRate)
    {
        this.audioSource = audioSource;
        // Scales the buffer size to the sample rate; at 44100 Hz, 2048 * 44100 / 48000 gives 1881
        // samples.
        int nWantedSamples = DefaultNSamples * outputSampleRate / 48000;
        AudioProcessingUtils.CreateStereoArrays(ref samples, ref rightSamples, nWantedSamples);

        // Only the first call creates the tracker, so later calls keep its first sample rate.
        if (pitchTracker == null)
        {
            pitchTracker = new PitchTracker();
            pitchTracker.SampleRate = outputSampleRate;
            pitchTracker.PitchRecordsPerSecond = 100;
            pitchTracker.DetectLevelThreshold = 0.005f;
            pitchTracker.PitchDetected += OnPitchDetected;
            pitchTracker.Setup();
        }
    }

    private void OnPitchDetected(PitchTracker sender, PitchTracker.PitchRecord pitchRecord)
    {
        if (pitchRecord.Pitch > 0)
        {
            // Only positive pitches update the note; subtracting 12 from the MIDI number moves it
            // down one octave.
            noteIndex = pitchRecord.MidiNote - 12;
        }
    }

    public void Update()
    {
        AudioProcessingUtils.FillSamples(audioSource, samples, rightSamples);
        pitchTracker.ProcessBuffer(samples, samples.Length);
        float normalizedAmplitude = AudioProcessingUtils.CalculateAmplitudeOfSamples(samples, DbReference);

        FilterWithVolumeReduction(ref noteIndex, normalizedAmplitude);
        OnPlayedNote(noteIndex);
        noteIndex = 0;
    }

    private void ResetVolumeReduction(float amp = float.NegativeInfinity)
    {
        silenceTimer = 0f;
        isBelowVolumeThreshold = false;
        highestAmp = amp;
    }

    private void FilterWithVolumeReduction(ref int noteIndex, float amp)
    {
        // The peak decays 15 units per second, so later, quieter notes can become the new peak.
        highestAmp += volumeDecay * Time.deltaTime;

        if (isBelowVolumeThreshold)
        {
            silenceTimer += Time.deltaTime;
            if (silenceTimer >= silenceTimerMax)
            {
                ResetVolumeReduction();
            }
        }

        if (noteIndex != NOTE_INDEX_OF_SILENCE)
        { // When the player hasn't stop playing
            // A jump of more than one step resets the peak to negative infinity, so the next check
            // takes this amplitude as the new peak.
            if (noteIndex < previousNoteIndex - noteIndexDifference || noteIndex > previousNoteIndex + noteIndexDifference)
            { // When the player moves his fingers far from what it was previously
                ResetVolumeReduction();
            }

            if (amp >= highestAmp)
            {
                ResetVolumeReduction(amp);
            }
            else
            {
                if (isBelowVolumeThreshold)
                {
                    noteIndex = NOTE_INDEX_OF_SILENCE;
                }
                else
                {
                    // Example: with peak 0, an amp of -12 falls under the -10 threshold, so the
                    // note is silenced and the peak becomes -4. Nearby notes stay silent until amp
                    // reaches the decaying peak, the note jumps, or 2 s pass.
                    volumeReductionThreshold = highestAmp - 10f;
                    if (amp < volumeReductionThreshold)
                    {
                        isBelowVolumeThreshold = true;
                        highestAmp = volumeReductionThreshold + thresholdIncrease;
                        noteIndex = NOTE_INDEX_OF_SILENCE;
                    }
                    else
                    {
                        // Within 10 of the peak, a neighbouring note reports the previous note
                        // instead.
                        noteIndex = previousNoteIndex;
                    }
                }

            }
        }

        if (noteIndex != NOTE_INDEX_OF_SILENCE)
        {
            previousNoteIndex = noteIndex;
        }
    }

}
