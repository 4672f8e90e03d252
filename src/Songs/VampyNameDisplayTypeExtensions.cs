/// <summary>
/// Turns each VampyNameDisplayType into a localized label. None uses its own key. Each name variant
/// combines the shared display-name text with a parenthesized suffix for its note-naming style, for
/// example "name (b)"-style labels. Any unmatched value yields an empty string.
/// </summary>
public static class VampyNameDisplayTypeExtensions {
    public static string ToReadableName(this VampyNameDisplayType type) {
        switch(type) {
            case VampyNameDisplayType.None: return Language.Get("vampy-display-name-none");
            case VampyNameDisplayType.Name: return Language.Get("vampy-display-name") + " (" + Language.Get("vampy-display-name-b") + ")";
            case VampyNameDisplayType.NameH: return Language.Get("vampy-display-name") + " (" + Language.Get("vampy-display-name-h") + ")";
            case VampyNameDisplayType.NameNeoLatin: return Language.Get("vampy-display-name") + " (" + Language.Get("vampy-display-name-neo-latin-si") + ")";
            case VampyNameDisplayType.NameNeoLatinTi: return Language.Get("vampy-display-name") + " (" + Language.Get("vampy-display-name-neo-latin-ti") + ")";
        }

        return "";
    }
}
