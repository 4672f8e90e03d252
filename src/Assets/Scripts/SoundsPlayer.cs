using UnityEngine;

// One-shot sound effects on a source that lives through scene loads and follows the Sfx mute of AudioOverlord.
public static class SoundsPlayer
{
    private static AudioSource source;

    public static void PlaySound(AudioClip clip)
    {
        if (source == null)
        {
            var gameObject = new GameObject("Sounds Player");
            Object.DontDestroyOnLoad(gameObject);
            source = gameObject.AddComponent<AudioSource>();
            gameObject.AddComponent<SfxAudioInstance>();
        }
        source.PlayOneShot(clip);
    }
}
