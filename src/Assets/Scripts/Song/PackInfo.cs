/*
 * Describes a downloadable song pack read from JSON and works out what the player sees for it: a
 * display name and a purchase or download state. GetPackInfoList turns pack IDs into instances
 * through LoadSingle, which reads the pack's info asset from MusicDlcManager. GetPackState
 * combines ownership from Userdata with MusicDlcManager's download and file checks.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

public class PackInfo
{
    public string Id;
    
    [JsonProperty] // Doesn't work with properties without setters :(
    private string Name;
    public Dictionary<string,string> LocalizedNames;
    
    public DateTime Date;
    public int MinGameVersion;
    public bool ShowTitle;

    public string MusicTextColor;
    public string MusicTextNotAvailableColor;
    public string MusicButtonNormalColor;
    public string MusicButtonDownColor;
    public string MusicButtonHoverColor;
    public string Price;

    /// <summary>
    /// Picks the name in this order: a LocalizedNames entry for the current language zone, then the
    /// language key "album &lt;Id&gt;", then the raw Name from the JSON.
    /// </summary>
    public string GetTranslatedName()
    {
        if (LocalizedNames != null)
        {
            var localeZone = Language.CurrentZone.ToZoneName();
            if (LocalizedNames.TryGetValue(localeZone, out var packName))
                return packName;
        }

        if (Language.TryGet("album " + Id, out var albumName))
            return albumName;

        return Name;
    }
    
    public static List<PackInfo> GetPackInfoList(IList<string> packIds = null)
    {
        // A null list means every pack MusicDlcManager reports. Packs for which LoadSingle returns
        // null are left out, so the result can be shorter than the input.
        if (packIds == null)
            packIds = MusicDlcManager.GetPackList();

        var list = new List<PackInfo>();
        foreach (var packId in packIds)
        {
            var dlcInfo = LoadSingle(packId);
            if (dlcInfo != null) 
                list.Add(dlcInfo);
        }

        return list;
    }

    public PackState GetPackState()
    {
        // Ownership is tested first, so an unowned pack reports NotPurchased even while its files
        // exist or are downloading.
        if (Userdata.HasSpecificDlc(Id) == false)
        {
            return PackState.NotPurchased;
        }
        
        // Check if downloading by pack ID
        if (MusicDlcManager.IsDownloadingPack(Id))
            return PackState.Downloading;

        if (MusicDlcManager.HasPackFiles(Id))
            return PackState.Available;
                
        return PackState.NotDownloaded;
    }

    [CanBeNull]
    public static PackInfo LoadSingle(string packId)
    {
        // A pack without its basic files is skipped quietly, while a missing info asset is logged
        // as an error; both cases return null.
        if(!MusicDlcManager.HasPackBasicFiles(packId))
            return null;
        
        var asset = MusicDlcManager.GetPackInfo(packId);
        if (asset == null)
        {
            Debug.LogError($"Tried to load pack info for ID {packId} but couldn't find it!");
            return null;
        }

        var packInfo = JsonConvert.DeserializeObject<PackInfo>(asset.text);
        packInfo.SetPriceFromIAP();
        return packInfo;
    }
    
    public void SetPriceFromIAP()
    {
        Price = null;
    }
}
