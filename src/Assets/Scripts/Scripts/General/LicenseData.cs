/*
 * Values are set only through the constructor. Because Userdata stores this type as JSON, Json.NET
 * rebuilds it through that constructor by matching parameter names to the keys, so renaming a
 * parameter stops saved licences from loading.
 */
using System;

// The licence the server accepted, kept in Userdata.
public class LicenseData
{
    public string ID { get; private set; }
    public string Key { get; private set; }
    public LicenseFeatures Features { get; private set; }
    public DateTime? ExpirationDate { get; private set; }
    public DateTime? DlcExpirationDate { get; private set; }

    public LicenseData(string id, string key, LicenseFeatures features, DateTime? expirationDate, DateTime? dlcExpirationDate)
    {
        ID = id;
        Key = key;
        Features = features;
        ExpirationDate = expirationDate;
        DlcExpirationDate = dlcExpirationDate;
    }
}
