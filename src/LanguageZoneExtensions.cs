/// <summary>
/// Maps each zone to the name of its language file and stored preference (ToZoneName) and to the
/// name it has in its own language (ToNativeName). Aliases land on the case of their language, and
/// Unknown yields its enum name.
/// </summary>
public static class LanguageZoneExtensions
{
	public static string ToZoneName(this LanguageZone zone)
	{
		switch (zone)
		{
			case LanguageZone.English: return "en-GB";
			case LanguageZone.Portuguese: return "pt-PT";
			case LanguageZone.BrazilianPortuguese: return "pt-BR";
			case LanguageZone.German: return "de";
			case LanguageZone.Spanish: return "es";
			case LanguageZone.French: return "fr";
			default: return zone.ToString();
		}
	}

	public static string ToNativeName(this LanguageZone zone)
	{
		switch (zone)
		{
			case LanguageZone.English: return "English";
			case LanguageZone.Portuguese: return "Português";
			case LanguageZone.BrazilianPortuguese: return "Português (Brasil)";
			case LanguageZone.German: return "Deutsch";
			case LanguageZone.Spanish: return "Español";
			case LanguageZone.French: return "Français";
			default: return zone.ToString();
		}
	}
}
