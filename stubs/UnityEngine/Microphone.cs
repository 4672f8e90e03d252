// Stand-in for Unity's Microphone: one device that hears the WAV file named by InputFile (silence when none), as game time passes.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Microphone
    {
        private const string Device = "Stand-in Microphone";

        private static string inputFile;
        private static AudioClip input;
        private static double clock;
        private static double inputStart;

        private static AudioClip recording;
        private static bool looping;
        private static double recordStart;
        private static long written;

        static Microphone()
        {
            Engine.FrameUpdate += Advance;
        }

        // Off (the host's "mic none") when the machine has no microphone: no devices, and Start fails.
        public static bool HasDevice { get; set; } = true;

        public static string[] devices => HasDevice ? new[] { Device } : new string[0];

        // Set by the host's "mic FILE" command: the microphone hears this file from its start, from now on.
        public static string InputFile
        {
            get => inputFile;
            set
            {
                inputFile = value;
                input = value == null ? null : AudioClip.Load(value);
                inputStart = clock;
            }
        }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (!IsDevice(deviceName))
            {
                Debug.LogError("Starting microphone failed. Unknown device: " + deviceName);
                return null;
            }
            recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            looping = loop;
            recordStart = clock;
            written = 0;
            return recording;
        }

        public static void End(string deviceName)
        {
            if (IsDevice(deviceName))
            {
                recording = null;
            }
        }

        public static bool IsRecording(string deviceName)
        {
            return IsDevice(deviceName) && recording != null;
        }

        public static int GetPosition(string deviceName)
        {
            return IsRecording(deviceName) ? (int)(written % recording.samples) : 0;
        }

        private static bool IsDevice(string deviceName)
        {
            return HasDevice && (string.IsNullOrEmpty(deviceName) || deviceName == Device);
        }

        /// <summary>
        /// Samples are written only here, once a frame, for the unscaled time that has passed.
        /// Unity's microphone fills its clip in real time from the device, apart from the frame
        /// loop.
        /// </summary>
        private static void Advance()
        {
            clock += Time.unscaledDeltaTime;
            if (recording == null)
            {
                return;
            }
            long target = (long)((clock - recordStart) * recording.frequency);
            if (!looping)
            {
                target = Math.Min(target, recording.samples);
            }
            for (; written < target; written++)
            {
                double t = recordStart + (double)written / recording.frequency - inputStart;
                recording.SetSample(written % recording.samples, Hear(t));
            }
            if (!looping && written >= recording.samples)
            {
                recording = null;
            }
        }

        // The input file's mono mix at a time since it was set.
        private static float Hear(double t)
        {
            if (input == null || t < 0)
            {
                return 0f;
            }
            long frame = (long)(t * input.frequency);
            float sum = 0f;
            for (int c = 0; c < input.channels; c++)
            {
                sum += input.Sample(frame, c);
            }
            return sum / input.channels;
        }
    }
}
