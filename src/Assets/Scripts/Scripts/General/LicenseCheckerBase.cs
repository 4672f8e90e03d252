/*
 * Subclasses supply the two server addresses, the language zone, the version in both forms, and
 * how an accepted licence is stored. CheckLicense is a coroutine: it posts the check, reads the
 * JSON reply, stores a Success through UpdateUserData, posts the confirm and then calls the
 * callback. Each path that finishes calls the callback exactly once, with a null response when no
 * reply could be read.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

// Checks a licence key with the licence server: POSTs the form to WebserverCheckURL, keeps an accepted licence
// (UpdateUserData) and confirms it to WebserverConfirmURL; a refusal or a failed connection ends in an error message.
public abstract class LicenseCheckerBase : ILicenseChecker
{
    /// <summary>
    /// The timeout applies to each of the two requests separately, so one full check can wait up to
    /// about 30 seconds.
    /// </summary>
    const int TimeoutSeconds = 15;

    public abstract string WebserverCheckURL { get; }
    public abstract string WebserverConfirmURL { get; }
    public abstract string LanguageZone { get; }
    public abstract int VersionAsInt { get; }
    public abstract string VersionAsString { get; }

    public abstract string GetVersionAsString(int version);

    protected abstract bool UpdateUserData(string id, string key, LicenseCheckResponse response);

    /// <summary>
    /// Runs the check through LicenseCheck.LicenseChecker rather than through any instance of this
    /// class.
    /// </summary>
    public static IEnumerator CheckLicenseWithServer(string id, string key, Action<LicenseCheckMessage, LicenseCheckResponse> callback)
    {
        return LicenseCheck.LicenseChecker.CheckLicense(id, key, callback);
    }

    public IEnumerator CheckLicense(string id, string key, Action<LicenseCheckMessage, LicenseCheckResponse> callback)
    {
        LicenseCheckResponse response;
        // The body is read inside the using block because disposing the request releases its
        // download handler.
        using (UnityWebRequest request = UnityWebRequest.Post(WebserverCheckURL, BuildForm(id, key)))
        {
            request.timeout = TimeoutSeconds;
            yield return request.SendWebRequest();

            // Connection failures and HTTP error statuses both end here, and no JSON is read.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogWarning("Licence check failed: " + request.error);
                callback(new LicenseCheckMessage(true, Language.Get("key-checker/connection-error")), null);
                yield break;
            }
            try
            {
                // A body without Result throws because of Required.Always, and a literal null body
                // deserializes to null; both lead to the generic error below.
                response = JsonConvert.DeserializeObject<LicenseCheckResponse>(request.downloadHandler.text);
            }
            catch (JsonException)
            {
                response = null;
            }
        }

        if (response == null)
        {
            callback(new LicenseCheckMessage(true, Language.Get("key-checker/error")), null);
            yield break;
        }
        // The response is passed along so callers can still read its fields.
        if (response.Result != LicenseCheckResponseType.Success)
        {
            callback(HandleErrorResponse(response), response);
            yield break;
        }
        // A licence that could not be stored gets the generic error and is never confirmed with
        // the server.
        if (!UpdateUserData(id, key, response))
        {
            callback(new LicenseCheckMessage(true, Language.Get("key-checker/error")), response);
            yield break;
        }

        // The confirm is sent only after the licence is stored, and its result does not change the
        // outcome reported.
        using (UnityWebRequest confirm = UnityWebRequest.Post(WebserverConfirmURL, BuildForm(id, key)))
        {
            confirm.timeout = TimeoutSeconds;
            yield return confirm.SendWebRequest();
        }
        callback(new LicenseCheckMessage(false, null), response);
    }

    /// <summary>
    /// Each request builds its own form, so the ticks field holds the UTC time of that request.
    /// </summary>
    protected virtual WWWForm BuildForm(string id, string key)
    {
        WWWForm form = new WWWForm();
        form.AddField("UserId", id);
        form.AddField("UserKey", key);
        form.AddField("LanguageZone", LanguageZone);
        form.AddField("ProductVersion", VersionAsInt);
        form.AddField("Platform", "Windows");
        form.AddField("ClientDateTimeTicks", DateTime.UtcNow.Ticks.ToString());
        form.AddField("DeviceId", GetDeviceId());
        return form;
    }

    /// <summary>
    /// Expired shows ExpirationDate as year/month/day. OutdatedOperatingSystem fills in the
    /// server's minimum version and the running version. ServerMessage puts the localized heading
    /// and the server's text on two lines. Success and unknown values fall to the generic error.
    /// </summary>
    protected virtual LicenseCheckMessage HandleErrorResponse(LicenseCheckResponse response)
    {
        string message;
        switch (response.Result)
        {
            case LicenseCheckResponseType.InvalidKey:
                message = Language.Get("key-checker/invalid");
                break;
            case LicenseCheckResponseType.TooManyAttempts:
            case LicenseCheckResponseType.PermanentBlock:
                message = Language.Get("key-checker/limit");
                break;
            case LicenseCheckResponseType.Expired:
                message = string.Format(Language.Get("key-checker/expired-on-date"), response.ExpirationDate.Value.ToString("yyyy/MM/dd"));
                break;
            case LicenseCheckResponseType.OutdatedOperatingSystem:
                message = string.Format(Language.Get("key-checker/needs-update"), GetVersionAsString(response.MinProductVersion), VersionAsString);
                break;
            case LicenseCheckResponseType.ServerMessage:
                message = string.Format("{0}\n{1}", Language.Get("key-checker/server-message"), response.ServerMessage);
                break;
            case LicenseCheckResponseType.InvalidFormat:
                message = Language.Get("key-checker/wrong-format");
                break;
            case LicenseCheckResponseType.Platform:
                message = string.Format(Language.Get("key-checker/incompatible-os"), "Windows");
                break;
            default:
                message = Language.Get("key-checker/error");
                break;
        }
        return new LicenseCheckMessage(true, message);
    }

    protected string GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }
}
