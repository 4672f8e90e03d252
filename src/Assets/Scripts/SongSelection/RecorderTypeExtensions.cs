/// <summary>
/// Maps a recorder type to its localized label. German and Baroque have language keys, and any
/// other value gives an empty string.
/// </summary>
public static class RecorderTypeExtensions
{
    public static string ToLocalizedName(this RecorderType recorderType)
    {
        switch (recorderType)
        {
            case RecorderType.German:
                return Language.Get("recorder-german");
            case RecorderType.Baroque:
                return Language.Get("recorder-baroque");
            default:
                return "";
        }
    }
}
