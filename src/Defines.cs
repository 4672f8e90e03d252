/// <summary>
/// Holds a read-only build flag, set to false by the static constructor.
/// </summary>
public static class Defines
{
	public static readonly bool NO_INTERNET_VERSION;

	static Defines()
    {
		NO_INTERNET_VERSION = false;
    }
}
