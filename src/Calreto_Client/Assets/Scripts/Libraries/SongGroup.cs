/// <summary>
/// The category a song belongs to: main, extra, or custom.
/// </summary>
public enum SongGroup
{
    Main,
    Extra,
    Custom
}
