/// <summary>
/// Languages the game names; each alias shares the value of the language it follows.
/// </summary>
public enum LanguageZone
{
	English,
	Portuguese,
	PortuguesePT = Portuguese,
	BrazilianPortuguese,
	Brazil = BrazilianPortuguese,
	German,
	Germany = German,
	DeDe = German,
	Spanish,
	French,
	Unknown
}
