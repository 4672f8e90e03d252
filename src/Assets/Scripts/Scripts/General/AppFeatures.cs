/// <summary>
/// Features asked of Userdata.HasFeature; Full and Unlocked share FullVersion's value, so they are
/// the same case there.
/// </summary>
public enum AppFeatures
{
    FullVersion,
    Full = FullVersion,
    Unlocked = FullVersion,
    AllSongsPlay,
    SheetMusic
}
