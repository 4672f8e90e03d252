/// <summary>
/// Main-app license checker. It supplies the base class with server addresses from protected data,
/// the current language zone and version values, and stores a successful check in user data.
/// </summary>
public class LicenseChecker : LicenseCheckerBase
{
    public override string WebserverCheckURL
    {
        get
        {
            return ProtectedData.GetWebserverChecker();
        }
    }

    public override string WebserverConfirmURL
    {
        get
        {
            return ProtectedData.GetWebserverAcker();
        }
    }

    public override string LanguageZone
    {
        get
        {
            return Language.CurrentZone.ToZoneName();
        }
    }

    public override int VersionAsInt
    {
        get
        {
            return 35501;
        }
    }

    public override string VersionAsString
    {
        get
        {
            return Version.AsString;
        }
    }

    public override string GetVersionAsString(int version)
    {
        return Version.GetVersionAsString(version);
    }

    protected override bool UpdateUserData(string id, string key, LicenseCheckResponse response)
    {
        // Replaces the whole stored license with this response's features and expiry dates, and
        // reports success only if saving succeeds.
        Userdata.License = new LicenseData(id, key, response.Features, response.ExpirationDate, response.DlcExpirationDate);

        return Userdata.Save();
    }
}
