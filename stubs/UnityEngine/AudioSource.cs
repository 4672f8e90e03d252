// Stand-in for Unity's AudioSource: a play position that advances with game time; its output read from the clip.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum FFTWindow
    {
        Blackman = 4
    }

    public class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> playing = new List<AudioSource>();

        private AudioClip _clip;
        [NonSerialized] private double position;
        [NonSerialized] private double delay;
        [NonSerialized] private bool clipPlaying;
        [NonSerialized] private bool isPaused;
        [NonSerialized] private bool destroyWhenDone;
        [NonSerialized] private readonly List<Voice> oneShots = new List<Voice>();

        private class Voice
        {
            public AudioClip clip;
            public double position;
            public float volume;
        }

        static AudioSource()
        {
            Engine.FrameUpdate += AdvanceAll;
        }

        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying => !isPaused && (clipPlaying || oneShots.Count > 0);

        public AudioClip clip
        {
            get => _clip;
            set
            {
                if (value != _clip)
                {
                    Stop();
                }
                _clip = value;
            }
        }

        public float time
        {
            get => (float)position;
            set => position = _clip == null ? 0 : Math.Clamp(value, 0, _clip.length);
        }

        public int timeSamples
        {
            get => _clip == null ? 0 : (int)(position * _clip.frequency);
            set => position = _clip == null ? 0 : Math.Clamp(value, 0, _clip.samples) / (double)_clip.frequency;
        }

        public void Play()
        {
            if (isPlaying && clipPlaying && delay <= 0)
            {
                position = 0;
            }
            delay = 0;
            isPaused = false;
            clipPlaying = _clip != null;
            Track();
        }

        public void PlayDelayed(float delay)
        {
            Play();
            this.delay = Math.Max(0f, delay);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null)
            {
                oneShots.Add(new Voice { clip = clip, volume = volumeScale });
                Track();
            }
        }

        public void Pause()
        {
            if (isPlaying)
            {
                isPaused = true;
            }
        }

        public void UnPause()
        {
            isPaused = false;
        }

        public void Stop()
        {
            clipPlaying = false;
            isPaused = false;
            position = 0;
            delay = 0;
            oneShots.Clear();
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            // The position argument is ignored here; Unity places the new object at that point as
            // a fully 3D sound.
            var source = new GameObject("One shot audio").AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.destroyWhenDone = true;
            source.Play();
        }

        // The last samples.Length output samples of one channel, at AudioSettings.outputSampleRate, ending at the play position.
        public void GetOutputData(float[] samples, int channel)
        {
            Array.Clear(samples, 0, samples.Length);
            if (!isPlaying || mute || AudioListener.pause)
            {
                return;
            }
            double step = Speed / AudioSettings.outputSampleRate;
            if (clipPlaying && delay <= 0)
            {
                Mix(samples, channel, _clip, position, step, volume, loop);
            }
            foreach (var shot in oneShots)
            {
                Mix(samples, channel, shot.clip, shot.position, step, volume * shot.volume, false);
            }
        }

        private void OnEnable()
        {
            if (playOnAwake && _clip != null && !isPlaying)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        private double Speed
        {
            get
            {
                float mixerPitch = 1f;
                if (outputAudioMixerGroup != null && outputAudioMixerGroup.audioMixer != null && !outputAudioMixerGroup.audioMixer.GetFloat("Pitch", out mixerPitch))
                {
                    mixerPitch = 1f;
                }
                return pitch * mixerPitch;
            }
        }

        private void Track()
        {
            if (!playing.Contains(this))
            {
                playing.Add(this);
            }
        }

        private static void Mix(float[] samples, int channel, AudioClip clip, double end, double step, float gain, bool wrap)
        {
            int n = samples.Length;
            for (int i = 0; i < n; i++)
            {
                double t = end - (n - i) * step;
                if (wrap && clip.length > 0)
                {
                    t = ((t % clip.length) + clip.length) % clip.length;
                }
                double f = t * clip.frequency;
                long a = (long)Math.Floor(f);
                double frac = f - a;
                long b = wrap && a + 1 >= clip.samples ? 0 : a + 1;
                samples[i] += (float)((clip.Sample(a, channel) * (1 - frac) + clip.Sample(b, channel) * frac) * gain);
            }
        }

        private static void AdvanceAll()
        {
            if (AudioListener.pause)
            {
                return;
            }
            // Play positions move only once a frame here, by the unscaled frame time; Unity
            // advances playback on its audio thread, apart from frames.
            float dt = Time.unscaledDeltaTime;
            foreach (var source in playing.ToArray())
            {
                if (source == null || (!source.clipPlaying && source.oneShots.Count == 0))
                {
                    playing.Remove(source);
                }
                else if (!source.isPaused)
                {
                    source.Advance(dt);
                }
            }
        }

        private void Advance(float dt)
        {
            double speed = Speed;
            oneShots.RemoveAll(shot => (shot.position += dt * speed) >= shot.clip.length);
            if (clipPlaying)
            {
                double wait = Math.Min(delay, dt);
                delay -= wait;
                position += (dt - wait) * speed;
                if (position >= _clip.length || position < 0)
                {
                    if (loop && _clip.length > 0)
                    {
                        position = ((position % _clip.length) + _clip.length) % _clip.length;
                    }
                    else
                    {
                        position = 0;
                        clipPlaying = false;
                    }
                }
            }
            if (!clipPlaying && oneShots.Count == 0)
            {
                playing.Remove(this);
                // Here the object goes once playback ends; Unity's PlayClipAtPoint instead
                // destroys it after the clip length scaled by Time.timeScale.
                if (destroyWhenDone)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
