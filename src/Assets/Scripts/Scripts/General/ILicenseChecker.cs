/*
 * Contract for licence checks that run as coroutines and hand their outcome to a callback.
 */
using System;
using System.Collections;

public interface ILicenseChecker
{
    IEnumerator CheckLicense(string id, string key, Action<LicenseCheckMessage, LicenseCheckResponse> callback);
}
