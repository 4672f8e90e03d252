using System;
using Newtonsoft.Json;

// The licence server's reply to a check, read from its JSON; a reply that does not say its Result is no answer.
public class LicenseCheckResponse
{
    [JsonProperty(Required = Required.Always)]
    public LicenseCheckResponseType Result { get; set; }
    public LicenseFeatures Features { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public DateTime? DlcExpirationDate { get; set; }
    public string ProductId { get; set; }
    public int MinProductVersion { get; set; }
    public string ServerMessage { get; set; }
}
