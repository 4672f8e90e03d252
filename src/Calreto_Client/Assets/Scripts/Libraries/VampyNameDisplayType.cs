/// <summary>
/// Display modes for a Vampy name: None, Name, NameH, NameNeoLatin, NameNeoLatinTi.
/// </summary>
public enum VampyNameDisplayType 
{
    None,
    Name,
    NameH,
    NameNeoLatin,
    NameNeoLatinTi
}
