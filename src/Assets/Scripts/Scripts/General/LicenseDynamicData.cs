// What the game has already told the player about the stored licence.
public class LicenseDynamicData
{
    public bool HasShownLicenseExpiredMessage { get; set; }
    public bool HasShownDlcExpiredMessage { get; set; }
}
