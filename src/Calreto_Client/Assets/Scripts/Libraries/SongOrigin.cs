/// <summary>
/// Where a song's data is loaded from: Resources, a folder, or an asset bundle.
/// </summary>
public enum SongOrigin
{
    Resources,
    Folder,
    AssetBundle
}
