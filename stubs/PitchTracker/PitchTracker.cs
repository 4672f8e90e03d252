// Stands in for the "Realtime C# Pitch Tracker" library (its PitchTracker class, here in the namespace PitchTrackerNamespace), with the
// members the game calls: a streaming pitch detector (YIN: cumulative mean normalized difference over the last 20 ms of the samples it
// is given) covering the recorder's range, about 500 to 2,400 Hz. PitchRecordsPerSecond times a second of input it raises PitchDetected
// with a PitchRecord: the pitch in Hz, the MIDI note (A4 = 440 Hz = 69), both 0 when no pitch is heard.
using System;

namespace PitchTrackerNamespace
{
    public class PitchTracker
    {
        private const double MinFrequency = 440.0;   // a little under the recorder's low C5 (523 Hz), so a flat C5 is still heard
        private const double MaxFrequency = 2700.0;  // a little over its high D7 (2,349 Hz)
        private const double WindowSeconds = 0.02;
        private const double YinThreshold = 0.15;

        private double sampleRate = 44100.0;
        private int pitchRecordsPerSecond = 50;
        private float detectLevelThreshold = 0.01f;

        private float[] history;
        private int historyPos;
        private float[] window;
        private double[] difference;
        private int minLag;
        private int maxLag;
        private int samplesPerRecord;
        private int samplesToRecord;

        public delegate void PitchDetectedHandler(PitchTracker sender, PitchRecord pitchRecord);

        public event PitchDetectedHandler PitchDetected;

        public struct PitchRecord
        {
            public float Pitch { get; set; }
            public int MidiNote { get; set; }
        }

        public double SampleRate
        {
            get => sampleRate;
            set => sampleRate = value;
        }

        public int PitchRecordsPerSecond
        {
            get => pitchRecordsPerSecond;
            set => pitchRecordsPerSecond = Math.Clamp(value, 1, 100);
        }

        public float DetectLevelThreshold
        {
            get => detectLevelThreshold;
            set => detectLevelThreshold = Math.Clamp(value, 0.0001f, 1f);
        }

        // Sizes the buffers for the sample rate and record rate set; clears what was heard.
        public void Setup()
        {
            int windowLength = (int)Math.Round(sampleRate * WindowSeconds);
            minLag = Math.Max(2, (int)Math.Floor(sampleRate / MaxFrequency));
            maxLag = (int)Math.Ceiling(sampleRate / MinFrequency);
            history = new float[windowLength];
            window = new float[windowLength];
            difference = new double[maxLag + 2];
            historyPos = 0;
            samplesPerRecord = Math.Max(1, (int)Math.Round(sampleRate / pitchRecordsPerSecond));
            samplesToRecord = samplesPerRecord;
        }

        // Takes the next samples of the stream (sampleCount 0: the whole buffer) and raises PitchDetected for every record due in them.
        public void ProcessBuffer(float[] inBuffer, int sampleCount = 0)
        {
            int count = sampleCount > 0 ? Math.Min(sampleCount, inBuffer.Length) : inBuffer.Length;
            for (int i = 0; i < count; i++)
            {
                history[historyPos] = inBuffer[i];
                historyPos = (historyPos + 1) % history.Length;
                if (--samplesToRecord == 0)
                {
                    samplesToRecord = samplesPerRecord;
                    PitchDetected?.Invoke(this, MakeRecord(DetectPitch()));
                }
            }
        }

        private PitchRecord MakeRecord(double pitch)
        {
            var record = new PitchRecord();
            if (pitch > 0)
            {
                double note = 69.0 + 12.0 * Math.Log2(pitch / 440.0);
                record.Pitch = (float)pitch;
                record.MidiNote = (int)Math.Round(note);
            }
            return record;
        }

        // YIN over the last window: the first lag whose normalized difference dips under the threshold (at its local minimum),
        // refined by a parabola; 0 when the window is too quiet or has no period in range.
        private double DetectPitch()
        {
            int n = window.Length;
            float peak = 0f;
            for (int i = 0; i < n; i++)
            {
                window[i] = history[(historyPos + i) % n];
                peak = Math.Max(peak, Math.Abs(window[i]));
            }
            if (peak < detectLevelThreshold)
            {
                return 0;
            }

            int span = n - maxLag - 1;
            double sum = 0;
            difference[0] = 1;
            for (int lag = 1; lag <= maxLag + 1; lag++)
            {
                double d = 0;
                for (int j = 0; j < span; j++)
                {
                    double delta = window[j] - window[j + lag];
                    d += delta * delta;
                }
                sum += d;
                difference[lag] = sum > 0 ? d * lag / sum : 1;
            }

            for (int lag = minLag; lag <= maxLag; lag++)
            {
                if (difference[lag] < YinThreshold)
                {
                    while (lag < maxLag && difference[lag + 1] < difference[lag])
                    {
                        lag++;
                    }
                    double a = difference[lag - 1], b = difference[lag], c = difference[lag + 1];
                    double denominator = a - 2 * b + c;
                    double shift = denominator > 0 ? 0.5 * (a - c) / denominator : 0;
                    double pitch = sampleRate / (lag + shift);
                    return pitch >= MinFrequency && pitch <= MaxFrequency ? pitch : 0;
                }
            }
            return 0;
        }
    }
}
