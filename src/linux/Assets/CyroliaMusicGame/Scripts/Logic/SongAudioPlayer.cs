/*
 * Plays a song as two AudioSources, melody and backing, kept in step. Every public control is
 * applied to both, and reads combine them by taking the larger time or length. Most helpers skip a
 * source that has no clip and count it as success. A speed other than 1 routes both sources
 * through a mixer group after setting its exposed parameters.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SongAudioPlayer
{
    private AudioSource melodySource;
    private AudioSource backingSource;
    /// <summary>
    /// The longer of the two clip lengths, read once in the constructor; later clip changes are not
    /// reflected.
    /// </summary>
    private float audioLengthCache;


    public SongAudioPlayer(AudioSource melodySource, AudioSource backingSource)
    {
        this.melodySource = melodySource;
        this.backingSource = backingSource;
        audioLengthCache = Mathf.Max(getAudioLength(melodySource), getAudioLength(backingSource));
        Stop();
    }

    public void SetSpeed(AudioMixerGroup mixerGroup, float speed)
    {
        // Unity uses the default output when the group is null, so normal speed bypasses the mixer
        // effects.
        if (speed == 1f)
        {
            melodySource.outputAudioMixerGroup = null;
            backingSource.outputAudioMixerGroup = null;
        }
        else
        {
            // At speed 1.5: Pitch 1.5, Pitch Shift about 0.667 and FFT size 1024; below speed 1
            // the FFT size is 2048.
            mixerGroup.audioMixer.SetFloat("Pitch", speed);
            mixerGroup.audioMixer.SetFloat("Pitch Shift", 1f / speed);
            mixerGroup.audioMixer.SetFloat("FFT size", speed < 1f ? 2048 : 1024);

            // ensure source is plugged to the chain
            if (melodySource.outputAudioMixerGroup != mixerGroup)
            {
                melodySource.outputAudioMixerGroup = mixerGroup;
            }
            if (backingSource.outputAudioMixerGroup != mixerGroup)
            {
                backingSource.outputAudioMixerGroup = mixerGroup;
            }
        }
    }

    public void Play()
    {
        // Both at 0 means a fresh start; otherwise only sources that have advanced resume, so one
        // left at 0 is not started.
        if (melodySource.time == 0 && backingSource.time == 0)
        {
            play(melodySource);
            play(backingSource);
        }
        else
        { // resume them
            if (melodySource.time > 0)
            {
                play(melodySource);
            }
            if (backingSource.time > 0)
            {
                play(backingSource);
            }
        }
    }

    public bool Pause()
    {
        // Non-short-circuit & pauses both sources; returns true only if each was playing or has no
        // clip.
        return pause(melodySource) & pause(backingSource);
    }

    public bool Stop()
    {
        // stop always returns true, so && still reaches the backing source.
        return stop(melodySource) && stop(backingSource);
    }

    public bool IsPlaying()
    {
        return isPlaying(melodySource) || isPlaying(backingSource);
    }

    public bool HasAudio()
    {
        return (melodySource.clip != null) || (backingSource.clip != null);
    }

    public void SetPitch(float pitch)
    {
        setPitch(melodySource, pitch);
        setPitch(backingSource, pitch);
    }

    public float GetAudioTime()
    {
        // The larger of the two positions; 12.0 s melody and 11.98 s backing give 12.0.
        return Mathf.Max(getAudioTime(melodySource), getAudioTime(backingSource));
    }

    public void SetAudioTime(float time)
    {
        setAudioTime(melodySource, time);
        setAudioTime(backingSource, time);
    }

    public void SetAudioTimeAtPercentage(float fraction)
    {
        setAudioTimeAtPercentage(melodySource, fraction);
        setAudioTimeAtPercentage(backingSource, fraction);
    }

    public float GetAudioLength()
    {
        return audioLengthCache;
    }

    public void SetMuteMelody(bool mute)
    {
        melodySource.mute = mute;
    }

    // Private Functions

    private bool play(AudioSource audio, float delay = 0f)
    {
        // Returns whether playback was started: true when there is no clip, false if already
        // playing. A positive delay schedules the start.
        if (audio.clip == null)
        {
            return true;
        }

        var ret = !audio.isPlaying;
        if (ret)
        {
            if (delay > 0)
            {
                audio.PlayDelayed(delay);
                return ret;
            }
            audio.Play();
        }
        return ret;
    }

    private bool pause(AudioSource audio)
    {
        if (audio.clip == null)
        {
            return true;
        }
        var ret = audio.isPlaying;
        if (ret)
        {
            audio.Pause();
        }
        return ret;
    }

    private bool stop(AudioSource audio)
    {
        if (audio.clip == null)
        {
            return true;
        }
        audio.Stop();
        return true;
    }

    private void setMute(AudioSource audio, bool state)
    {
        if (audio.clip == null)
        {
            return;
        }
        audio.mute = state;
    }

    private bool isPlaying(AudioSource audio)
    {
        return audio.isPlaying;
    }

    private void setPitch(AudioSource audio, float pitch)
    {
        if (audio.clip == null)
        {
            return;
        }
        audio.pitch = pitch;
    }

    private float getAudioTime(AudioSource audio)
    {
        return audio.time;
    }

    private void setAudioTime(AudioSource audio, float time)
    {
        audio.time = time;
    }

    private void setAudioTimeAtPercentage(AudioSource audio, float fraction)
    {
        if (audio.clip == null)
        {
            return;
        }
        // A fraction of 1 or more is ignored. Each source is scaled by its own clip length, so
        // 0.25 of a 200 s clip gives 50 s.
        if (fraction < 1)
        {
            audio.time = fraction * audio.clip.length;
        }
    }

    private float getAudioLength(AudioSource audio)
    {
        if (audio.clip == null)
        {
            return 0f;
        }
        return audio.clip.length;
    }

}
