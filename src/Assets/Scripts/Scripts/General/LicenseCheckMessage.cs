/// <summary>
/// Outcome of a licence check as shown to the player: IsError set with localized text, or false
/// with a null Message on success.
/// </summary>
public class LicenseCheckMessage
{
    public bool IsError { get; private set; }
    public string Message { get; private set; }

    public LicenseCheckMessage(bool isError, string message)
    {
        IsError = isError;
        Message = message;
    }
}
