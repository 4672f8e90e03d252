using System;

// The licence server's reply to a check, read from its JSON.
public class LicenseCheckResponse
{
    public LicenseCheckResponseType Result { get; set; }
    public LicenseFeatures Features { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public DateTime? DlcExpirationDate { get; set; }
    public string ProductId { get; set; }
    public int MinProductVersion { get; set; }
    public string ServerMessage { get; set; }
}
