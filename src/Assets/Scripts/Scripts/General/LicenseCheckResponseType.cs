/// <summary>
/// Server verdicts; HandleErrorResponse turns each one except Success into a message, and
/// TooManyAttempts and PermanentBlock share one.
/// </summary>
public enum LicenseCheckResponseType
{
    Success,
    InvalidKey,
    TooManyAttempts,
    PermanentBlock,
    Expired,
    OutdatedOperatingSystem,
    ServerMessage,
    InvalidFormat,
    Platform
}
