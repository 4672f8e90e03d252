/*
 * Loads a song's cover image from the source that matches its origin. When a loader throws or
 * returns nothing, it falls back to MusicDlcManager's default illustration.
 */
using UnityEngine;

public static class SongIllustrationReader
{
    public static Texture2D Load(SongInfo songInfo)
    {
        Texture2D illustration = null;
        
        try
        {
            switch (songInfo.Origin)
            {
                case SongOrigin.Resources:
                    illustration = LoadFromResources(songInfo);
                    break;

                case SongOrigin.AssetBundle:
                    illustration = LoadFromAssetBundle(songInfo);
                    break;

                case SongOrigin.Folder:
                    illustration = LoadFromFolder(songInfo);
                    break;

                default:
                    Debug.LogError($"Tried to load illustration from unknown origin: {songInfo.Origin}");
                    break;
            }
        }
        catch
        {
            // ignored
        }

        // Exceptions from the loaders are swallowed above, so a missing or failed image ends in
        // the default image and not an error.
        return illustration != null ? illustration : MusicDlcManager.GetDefaultIllustration();
    }

    private static Texture2D LoadFromResources(SongInfo songInfo)
    {
        return Resources.Load<Texture2D>($"{songInfo.path}/illustration");
    }
    
    private static Texture2D LoadFromAssetBundle(SongInfo songInfo)
    {
        return MusicDlcManager.GetIllustration(songInfo.path);
    }
    
    private static Texture2D LoadFromFolder(SongInfo songInfo)
    {
        var fileBytes = UnifiedIO.File.ReadBytes($"{songInfo.path}/illustration.png");
        // The 512x512 size is only a starting point; LoadImage replaces it with the decoded
        // image's dimensions.
        var illustration = new Texture2D(512, 512, TextureFormat.DXT5Crunched, false);
        illustration.LoadImage(fileBytes);
        return illustration;
    }
}
