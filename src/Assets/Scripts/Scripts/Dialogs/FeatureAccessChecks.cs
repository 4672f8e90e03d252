/*
 * Gates features before running an action supplied by the caller. Sheet music opens only when user
 * data grants that feature. A purchase may first need the user to confirm a warning that the
 * license will expire.
 */
using System;

public static class FeatureAccessChecks
{
    public static void TryOpenSheet(SongInfo songInfo, Action<SongInfo> openSheet)
    {
        CheckSheetMusicAccess(songInfo, openSheet);
    }

    static void CheckSheetMusicAccess(SongInfo songInfo, Action<SongInfo> openSheet)
    {
        if (!Userdata.HasFeature(AppFeatures.SheetMusic))
        {
            // Without the feature, openSheet is never called and only a message is shown.
            InformationDialog.Create(Language.Get("sheets-unsupported-by-license"));
        }
        else
        {
            openSheet(songInfo);
        }
    }

    public static void CheckIfExpiringLicense(Action purchaseCallback)
    {
        // If you have a license but no full version, check if the license expires soon
        if (Userdata.HasFeature(AppFeatures.FullVersion) && !Userdata.HasFullVersionIAP() && Userdata.HasValidLicense() && Userdata.HasLicenseExpirationDate())
        {
            // The purchase callback is the confirm action, so it runs only if the user confirms.
            // The expiry date is shown as yyyy/MM/dd.
            ConfirmationDialog.Create(string.Format(Language.Get("license-will-expire-warning-before-purchase"), Userdata.License.ExpirationDate.Value.ToString("yyyy/MM/dd")), purchaseCallback);
        }
        else
        {
            purchaseCallback();
        }
    }
}
