// Stand-in for Unity's AudioClip: interleaved float samples in memory, loaded from WAV (PCM) or Ogg Vorbis (NVorbis).
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using NVorbis;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum AudioType
    {
        OGGVORBIS = 14
    }

    public class AudioClip : Object
    {
        private float[] data = new float[0];

        private AudioClip()
        {
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        /// <summary>
        /// This stub ignores the stream flag and always keeps the samples in memory, and it does
        /// not check its arguments, whereas Unity throws an ArgumentException when lengthSamples,
        /// channels or frequency is zero or less.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            clip.data = new float[lengthSamples * channels];
            return clip;
        }

        // The sample of one channel at a frame index (mono clips give the same value on every channel).
        internal float Sample(long frame, int channel)
        {
            if (frame < 0 || frame >= samples)
            {
                return 0f;
            }
            return data[frame * channels + Math.Min(channel, channels - 1)];
        }

        internal void SetSample(long frame, float value)
        {
            for (int c = 0; c < channels; c++)
            {
                data[frame * channels + c] = value;
            }
        }

        // Makes Resources.Load find "path.wav" / "path.ogg" under the resources root (chained onto the asset hook).
#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterLoader()
        {
            var next = Engine.LoadAsset;
            Engine.LoadAsset = (path, type) =>
            {
                string file = type.IsAssignableFrom(typeof(AudioClip)) ? Resources.FindEntry(path, ".wav", ".ogg") : null;
                return (file != null ? Load(file) : null) ?? next?.Invoke(path, type);
            };
        }

        // Loader used by Resources, asset bundles, downloads and the microphone: WAV or Ogg Vorbis, told apart by their header.
        public static AudioClip Load(string path)
        {
            return File.Exists(path) ? FromBytes(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path)) : null;
        }

        public static AudioClip FromBytes(byte[] bytes, string name)
        {
            if (bytes == null || bytes.Length < 12)
            {
                return null;
            }
            string magic = Encoding.ASCII.GetString(bytes, 0, 4);
            if (magic == "RIFF")
            {
                return ReadWav(bytes, name);
            }
            if (magic == "OggS")
            {
                return ReadOgg(bytes, name);
            }
            return null;
        }

        private static AudioClip ReadWav(byte[] bytes, string name)
        {
            int format = 0, channels = 0, rate = 0, bits = 0;
            int pos = 12;
            while (pos + 8 <= bytes.Length)
            {
                string id = Encoding.ASCII.GetString(bytes, pos, 4);
                int size = BitConverter.ToInt32(bytes, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    format = BitConverter.ToUInt16(bytes, body);
                    channels = BitConverter.ToUInt16(bytes, body + 2);
                    rate = BitConverter.ToInt32(bytes, body + 4);
                    bits = BitConverter.ToUInt16(bytes, body + 14);
                    if (format == 0xFFFE)
                    {
                        format = BitConverter.ToUInt16(bytes, body + 24);
                    }
                }
                else if (id == "data" && channels > 0)
                {
                    size = Math.Min(size < 0 ? int.MaxValue : size, bytes.Length - body);
                    int width = bits / 8;
                    int frames = size / (width * channels);
                    var clip = Create(name, frames, channels, rate, false);
                    for (int i = 0; i < frames * channels; i++)
                    {
                        clip.data[i] = ReadPcm(bytes, body + i * width, bits, format == 3);
                    }
                    return clip;
                }
                pos = body + size + (size & 1);
            }
            return null;
        }

        private static float ReadPcm(byte[] b, int at, int bits, bool isFloat)
        {
            switch (bits)
            {
                case 8:
                    return (b[at] - 128) / 128f;
                case 16:
                    return BitConverter.ToInt16(b, at) / 32768f;
                case 24:
                    return ((b[at] | b[at + 1] << 8 | (sbyte)b[at + 2] << 16)) / 8388608f;
                case 32:
                    return isFloat ? BitConverter.ToSingle(b, at) : BitConverter.ToInt32(b, at) / 2147483648f;
                default:
                    return 0f;
            }
        }

        private static AudioClip ReadOgg(byte[] bytes, string name)
        {
            try
            {
                using (var reader = new VorbisReader(new MemoryStream(bytes), true))
                {
                    var all = new System.Collections.Generic.List<float>();
                    var buffer = new float[4096 * reader.Channels];
                    int read;
                    while ((read = reader.ReadSamples(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < read; i++)
                        {
                            all.Add(buffer[i]);
                        }
                    }
                    var clip = Create(name, all.Count / reader.Channels, reader.Channels, reader.SampleRate, false);
                    all.CopyTo(0, clip.data, 0, clip.data.Length);
                    return clip;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
