/*
 * Shows unlock confirmations as information dialogs whose confirm action is the caller's callback.
 * When the feature being reported is not granted, the full-version and store-access methods show
 * nothing and run the callback directly, so callers can chain them unconditionally. The license
 * path chains into the music store access message, so one license can report both the full version
 * and DLC access.
 */
using System;
using System.Collections.Generic;

public static class UnlockMessages
{
    public static void DisplayFullVersionUnlockedViaLicenseMessage(Action onConfirm = null)
    {
        if (Userdata.HasFeature(AppFeatures.FullVersion))
        {
            string text = Language.Get("flute-master/music-selection/full-game-unlocked");
            if (Userdata.HasLicenseExpirationDate())
            {
                // The expiry is appended on a new line as year/month/day. .Value is read only
                // after HasLicenseExpirationDate returns true.
                text += "\n" + string.Format(Language.Get("key-checker/license-expires-on"), Userdata.License.ExpirationDate.Value.ToString("yyyy/MM/dd"));
            }
            // onConfirm is deferred until after the store access message, which runs it either as
            // its own confirm action or directly.
            InformationDialog.Create(text, onConfirm: () => DisplayMusicStoreAccessMessage(onConfirm));
        }
        else
        {
            //full version still not unlocked => nothing to show
            if (onConfirm != null)
            {
                onConfirm();
            }
        }
    }

    public static void DisplayFullVersionUnlockedViaPurchaseMessage(Action onConfirm = null)
    {
        if (Userdata.HasFeature(AppFeatures.FullVersion))
        {
            InformationDialog.Create(Language.Get("flute-master/music-selection/full-game-unlocked"), onConfirm: onConfirm);
        }
        else
        {
            //full version still not unlocked => nothing to show
            if (onConfirm != null)
            {
                onConfirm();
            }
        }
    }

    public static void DisplayMusicStoreAccessMessage(Action onConfirm = null)
    {
        if (Userdata.HasLicenseFeature(LicenseFeatures.AllDlcAccess))
        {
            if (Userdata.HasAllDlcAccessExpired())
            {
                InformationDialog.Create(string.Format(Language.Get("key-checker/expired-dlc-on-date"), (Userdata.License.DlcExpirationDate.Value).ToString("yyyy/MM/dd")), onConfirm: onConfirm);
                // The flag is set and saved right after the dialog is created, so it is recorded
                // even before the user confirms.
                Userdata.LicenseDynamicData.HasShownDlcExpiredMessage = true;
                Userdata.Save();
            }
            else
            {
                var text = Language.Get("flute-master/music-selection/dlc-access-unlocked");
                if (Userdata.HasLicenseDLCExpirationDate())
                {
                    text += "\n" + string.Format(Language.Get("key-checker/dlc-expires-on"), Userdata.License.DlcExpirationDate.Value.ToString("yyyy/MM/dd"));
                }
                InformationDialog.Create(text, onConfirm: onConfirm);
            }
        }
        else if (onConfirm != null)
        {
            //no dlc access => nothing to show
            onConfirm();
        }
    }

    public static void DisplayDlcStarterPackUnlockedMessage(Action onConfirm = null)
    {
        InformationDialog.Create("Extra DLC Unlocked", onConfirm: onConfirm);
    }

    public static void DisplaySheetMusicUnlockedMessage(Action onConfirm = null)
    {
        InformationDialog.Create("Sheet Music Unlocked", onConfirm: onConfirm);
    }

    public static void DisplayDlcUnlockedMessage(string id, Action onConfirm = null)
    {
        var ids = new List<string>();
        ids.Add(id);

        string name;
        // Looks up the single id. With no matching pack, a generic name is used; otherwise the
        // first pack's translated name fills the message.
        var packInfos = PackInfo.GetPackInfoList(ids);

        if (packInfos.Count == 0)
        {
            name = Language.Get("key-checker/dlc/unlocked-generic");
        }
        else
        {
            name = packInfos[0].GetTranslatedName();
        }

        InformationDialog.Create(string.Format(Language.Get("key-checker/dlc/unlocked"), name), onConfirm: onConfirm);
    }
}
