/// <summary>
/// Event payload that carries the clicked language item to listeners.
/// </summary>
public class LanguageButtonClickEvent
{
    public LanguageItem Language;
}
