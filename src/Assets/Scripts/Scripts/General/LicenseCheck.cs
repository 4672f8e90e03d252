/// <summary>
/// Shared single instances of the main and DLC license checkers, read by the license dialogs.
/// </summary>
public static class LicenseCheck
{
    public static readonly LicenseChecker LicenseChecker = new LicenseChecker();
    public static readonly DLCLicenseChecker DLCLicenseChecker = new DLCLicenseChecker();
}
