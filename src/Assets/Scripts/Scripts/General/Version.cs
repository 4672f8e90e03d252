/// <summary>
/// Unpacks the build number by decimal digits: the ten-thousands give the major part, then two
/// digits each give the minor and patch parts.
/// </summary>
public static class Version
{
    public const int Number = 35501;

    public static string AsString
    {
        get
        {
            return GetVersionAsString(Number);
        }
    }

    // 35501 -> "3.55.1"
    public static string GetVersionAsString(int version)
    {
        return string.Format("{0}.{1}.{2}", version / 10000, version / 100 % 100, version % 100);
    }
}
