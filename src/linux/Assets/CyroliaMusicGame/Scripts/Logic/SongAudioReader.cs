/*
 * Delivers a song's melody and backing AudioClips to a callback, choosing the source by the song's
 * Origin. Resources and asset-bundle songs call back at once. Folder songs start a coroutine on
 * the caller that loads both clips as OGG Vorbis files from the persistent data path, one after
 * the other. The latest such coroutine is kept so CancelLoad can stop it. Previews exist only for
 * asset-bundle songs and pass a null backing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

// Loads the melody and backing clips of a song from resources, a local folder or an asset bundle.
public class SongAudioReader
{
    /// <summary>
    /// Load and LoadWithStreaming differ only in the flag passed on; both may call back before
    /// returning.
    /// </summary>
    public static void Load(SongInfo songInfo, MonoBehaviour caller, OnAudioReadyToPlay callback)
    {
        load(songInfo, false, caller, callback);
    }

    public static void LoadWithStreaming(SongInfo songInfo, MonoBehaviour caller, OnAudioReadyToPlay callback)
    {
        load(songInfo, true, caller, callback);
    }

    public static void LoadPreview(SongInfo songInfo, MonoBehaviour caller, OnAudioReadyToPlay callback)
    {
        loadPreview(songInfo, caller, callback);
    }


    public delegate void OnAudioReadyToPlay(AudioClip melody, AudioClip backing, SongInfo songInfo);

    /// <summary>
    /// Holds only the latest folder load; starting another replaces it, so CancelLoad reaches only
    /// the newest coroutine.
    /// </summary>
    private static SongAudioReader instance;

    private Coroutine<object> asyncLoadSong;

    private static void loadPreview(SongInfo songInfo, MonoBehaviour caller, OnAudioReadyToPlay callback)
    {
        if (songInfo.Origin == SongOrigin.AssetBundle)
        {
            var melody = MusicDlcManager.GetPreview(songInfo.path);
            callback(melody, null, songInfo);
        }
        else
        {
            Debug.LogError("Tried to preview song that's not from an asset bundle\n" +
                           "Song Name: " + songInfo.name + " | Path: " + songInfo.path);
        }
    }

    private static void load(SongInfo songInfo, bool doStreaming, MonoBehaviour caller, OnAudioReadyToPlay callback)
    {
        // An Origin outside these three values produces no callback.
        if (songInfo.Origin == SongOrigin.Resources)
        {
            var melody = (AudioClip)Resources.Load(songInfo.MelodyFilePath, typeof(AudioClip));
            var backing = (AudioClip)Resources.Load(songInfo.BackingFilePath, typeof(AudioClip));
            callback(melody, backing, songInfo);
        }
        else if (songInfo.Origin == SongOrigin.Folder)
        {
            instance = new SongAudioReader();
            instance.asyncLoadSong = caller.StartCoroutine<object>(asyncSongAudioLoad(songInfo, doStreaming, callback));
        }
        else if (songInfo.Origin == SongOrigin.AssetBundle)
        {
            var melody = MusicDlcManager.GetMelody(songInfo.path);
            var backing = MusicDlcManager.GetBacking(songInfo.path);
            callback(melody, backing, songInfo);
        }
    }

    public static void CancelLoad()
    {
        // abort the async load if needed
        if (instance != null)
        {
            instance.asyncLoadSong.Exit();
            // Cleared after exiting, so a second CancelLoad does nothing.
            instance = null;
        }
    }

    private static IEnumerator asyncSongAudioLoad(SongInfo songInfo, bool doStreaming, OnAudioReadyToPlay callback)
    {
        string basePath = "file://" + Application.persistentDataPath;

        var www = GetRequest(basePath, songInfo.MelodyFilePath);
        yield return www.SendWebRequest();

        // A failed request yields a null clip; loading continues and the callback still runs with
        // the null.
        var melody = www.result == UnityWebRequest.Result.Success ? ((DownloadHandlerAudioClip)www.downloadHandler).audioClip : null;
        if (melody != null)
        {
            melody.name = $"{songInfo.name} (Melody)";
        }
        // Disposed after the clip is taken from the handler, before the variable is reused for the
        // next request.
        www.Dispose();

        www = GetRequest(basePath, songInfo.BackingFilePath);
        yield return www.SendWebRequest();
        var backing = www.result == UnityWebRequest.Result.Success ? ((DownloadHandlerAudioClip)www.downloadHandler).audioClip : null;
        if (backing != null)
        {
            backing.name = $"{songInfo.name} (Backing)";
        }
        www.Dispose();

        callback(melody, backing, songInfo);
    }

    private static UnityWebRequest GetRequest(string basePath, string path)
    {
        string fullPath = System.IO.Path.Combine(basePath, path);
        return new UnityWebRequest(fullPath)
        {
            downloadHandler = new DownloadHandlerAudioClip(fullPath, AudioType.OGGVORBIS)
        };
    }

}
