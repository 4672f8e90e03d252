/*
 * Keeps one Content in memory, loaded on first use and again whenever the data path changes. It
 * saves that Content as JSON passed through the Xor step keyed by GetXorKey and then through
 * AESThenHMACUserdataIO. Setters and AddItem change only memory until Save, and only a successful
 * Save raises OnUserdataSaved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LegacyUserdataNamespace;
using Newtonsoft.Json;
using UnityEngine;

// The device-wide save of the licence, the store purchases and the owned DLC (not part of a profile).
// The features are worked out from it at each question, so an expired licence unlocks nothing.
public static class Userdata
{
    /// <summary>
    /// The field names are the JSON keys in the file, so renaming one drops that part of existing
    /// saves.
    /// </summary>
    class Content
    {
        public LicenseData License;
        public LicenseDynamicData LicenseDynamicData = new LicenseDynamicData();
        public List<string> Items = new List<string>();
    }

    /// <summary>
    /// Matched by suffix, ignoring case: an item "store.FullMainGame" counts as the full version.
    /// </summary>
    static readonly string[] FullVersionProducts = { "basicmaingame", "fullmaingame", "extramaingame" };
    const string SheetMusicProduct = "sheetmusic";

    /// <summary>
    /// Must be set before first use; while it is null, Load yields empty data and Save returns
    /// false.
    /// </summary>
    public static Func<string> GetXorKey;

    public static event Action OnUserdataSaved;

    static Content content;
    static string contentPath;

    static string FilePath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "Internal", "userdata");
        }
    }

    /// <summary>
    /// Replacing content drops any unsaved changes held for the old path.
    /// </summary>
    static Content Data
    {
        get
        {
            // read again when the data folder changed
            if (content == null || contentPath != FilePath)
            {
                contentPath = FilePath;
                content = Load();
            }
            return content;
        }
    }

    public static LicenseData License
    {
        get
        {
            return Data.License;
        }
        // A new licence resets the shown-message flags, so its expiry messages can show again;
        // nothing is saved here.
        set
        {
            Data.License = value;
            Data.LicenseDynamicData = new LicenseDynamicData();
        }
    }

    public static LicenseDynamicData LicenseDynamicData
    {
        get
        {
            return Data.LicenseDynamicData;
        }
    }

    /// <summary>
    /// Worked out on each call from the stored items and the licence, so results follow the clock.
    /// SheetMusic needs the store item, or a valid licence that carries the flag, because
    /// &amp;&amp; binds before ||.
    /// </summary>
    public static bool HasFeature(AppFeatures feature)
    {
        switch (feature)
        {
            case AppFeatures.FullVersion:
            case AppFeatures.AllSongsPlay:
                return HasFullVersionIAP() || HasValidLicense();
            case AppFeatures.SheetMusic:
                return HasItemEndingWith(SheetMusicProduct) || HasValidLicense() && HasLicenseFeature(LicenseFeatures.SheetMusic);
        }
        return false;
    }

    public static bool HasLicenseData()
    {
        return License != null;
    }

    public static bool HasLicenseExpirationDate()
    {
        return HasLicenseData() && License.ExpirationDate.HasValue;
    }

    public static bool HasLicenseDLCExpirationDate()
    {
        return HasLicenseData() && License.DlcExpirationDate.HasValue;
    }

    /// <summary>
    /// A licence with no expiration date never expires; the date is compared with local time.
    /// </summary>
    public static bool HasLicenseExpired()
    {
        return HasLicenseExpirationDate() && License.ExpirationDate.Value < DateTime.Now;
    }

    public static bool HasValidLicense()
    {
        return HasLicenseData() && !HasLicenseExpired();
    }

    public static bool HasLicenseFeature(LicenseFeatures feature)
    {
        return HasLicenseData() && (License.Features & feature) == feature;
    }

    public static bool HasAllDlcAccessExpired()
    {
        return HasLicenseDLCExpirationDate() && License.DlcExpirationDate.Value < DateTime.Now;
    }

    public static bool HasFullVersionIAP()
    {
        foreach (string product in FullVersionProducts)
        {
            if (HasItemEndingWith(product))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Packs match by exact id, unlike the suffix match for full-version products. A valid licence
    /// with AllDlcAccess also counts until its DLC date passes, or with no end if it has no DLC
    /// date.
    /// </summary>
    public static bool HasSpecificDlc(string packId)
    {
        return Data.Items.Contains(packId)
            || HasValidLicense() && HasLicenseFeature(LicenseFeatures.AllDlcAccess) && !HasAllDlcAccessExpired();
    }

    public static void AddItem(string productId)
    {
        if (!Data.Items.Contains(productId))
        {
            Data.Items.Add(productId);
        }
    }

    // Keeps what changed (the dynamic data) and tells the listeners that the features may have changed.
    public static void UpdateAppFeatures()
    {
        Save();
    }

    /// <summary>
    /// Any failure, including a null GetXorKey, is logged and returns false without raising the
    /// event.
    /// </summary>
    public static bool Save()
    {
        try
        {
            AESThenHMACUserdataIO.Write(FilePath, Obfuscation.Xor(JsonConvert.SerializeObject(Data), GetXorKey()));
        }
        catch (Exception e)
        {
            Debug.LogError("Could not save the userdata: " + e.Message);
            return false;
        }

        if (OnUserdataSaved != null)
        {
            OnUserdataSaved();
        }
        return true;
    }

    static bool HasItemEndingWith(string productId)
    {
        return Data.Items.Exists(item => item.EndsWith(productId, StringComparison.OrdinalIgnoreCase));
    }

    static Content Load()
    {
        if (!File.Exists(FilePath))
        {
            return new Content();
        }
        try
        {
            // A tampered file, other keys, bad JSON or a literal null all give empty data, which
            // the next Save writes over the old file.
            return JsonConvert.DeserializeObject<Content>(Obfuscation.Xor(AESThenHMACUserdataIO.Read(FilePath), GetXorKey())) ?? new Content();
        }
        catch (Exception e)
        {
            Debug.LogError("Could not read the userdata: " + e.Message);
            return new Content();
        }
    }
}
