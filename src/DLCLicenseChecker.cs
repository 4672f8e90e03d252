/*
 * Supplies the DLC-specific steps of a license check: the form fields posted with a key, how a
 * successful response is recorded, and the localized text for each failure result.
 */
using System;
using UnityEngine;

public class DLCLicenseChecker : LicenseChecker
{
	/// <summary>
	/// Reads UserProfile.Active.Language, so an active profile is required whenever a form is
	/// built.
	/// </summary>
	protected override WWWForm BuildForm(string id, string key)
	{
		WWWForm form = new WWWForm();
		form.AddField("UserKey", key);
		form.AddField("LanguageZone", UserProfile.Active.Language.ToZoneName());
		form.AddField("ProductVersion", 35501);
		form.AddField("Platform", "Windows");
		// The client's UTC tick count is sent as a string.
		form.AddField("ClientDateTimeTicks", DateTime.UtcNow.Ticks.ToString());
		form.AddField("DeviceId", GetDeviceId());
		return form;
	}

	protected override bool UpdateUserData(string id, string key, LicenseCheckResponse response)
	{
		// Records the granted product in user data and reports success only if saving it succeeds.
		Userdata.AddItem(response.ProductId);
		return Userdata.Save();
	}

	protected override LicenseCheckMessage HandleErrorResponse(LicenseCheckResponse response)
	{
		string message;
		switch (response.Result)
		{
			case LicenseCheckResponseType.InvalidKey:
				message = Language.Get("key-checker/dlc/invalid");
				break;
			case LicenseCheckResponseType.TooManyAttempts:
			// Both throttling results share one limit message.
			case LicenseCheckResponseType.PermanentBlock:
				message = Language.Get("key-checker/limit");
				break;
			case LicenseCheckResponseType.Expired:
				// Relies on the response carrying an expiration date, which is shown as
				// year/month/day.
				message = string.Format(Language.Get("key-checker/dlc/expired-on-date"), response.ExpirationDate.Value.ToString("yyyy/MM/dd"));
				break;
			case LicenseCheckResponseType.OutdatedOperatingSystem:
				// Fills in the minimum version the server requires and the running version.
				message = string.Format(Language.Get("key-checker/needs-update"), Version.GetVersionAsString(response.MinProductVersion), Version.AsString);
				break;
			case LicenseCheckResponseType.ServerMessage:
				message = string.Format("{0}\n{1}", Language.Get("key-checker/server-message"), response.ServerMessage);
				break;
			case LicenseCheckResponseType.InvalidFormat:
				// Joins the format message and the contact hint, which includes the running
				// version, with one space.
				message = $"{Language.Get("key-checker/wrong-format")} {string.Format(Language.Get("key-checker/one-time-mistake-contact"), Version.AsString)}";
				break;
			case LicenseCheckResponseType.Platform:
				message = string.Format(Language.Get("key-checker/incompatible-os"), "Windows");
				break;
			// Any other result gets the generic error text.
			default:
				message = Language.Get("key-checker/error");
				break;
		}
		return new LicenseCheckMessage(true, message);
	}
}
