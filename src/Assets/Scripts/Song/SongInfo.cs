/*
 * Holds one song's metadata and builds song lists from three sources: Resources, pack asset
 * bundles and player folders under Music/Custom. Each loader reads the song's info XML, parses it
 * in getFromXDocument, and records the path and origin; the list loaders also set the group. Path
 * and origin then decide where note, audio, score and illustration files are found, and which
 * translation rule GetTranslatedName follows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MusicXml;
using UnifiedIO;
using UnityEngine;
using Path = System.IO.Path;

public class SongInfo
{
    public string path;
    public string name;
    public string artist;
    public int level;
    public int sublevel;
    public float PreviewStartTime;
    public float PreviewEndTime;

    public SongOrigin Origin;
    public SongGroup Group;

    /// <summary>
    /// Maps a language-zone name to a title, filled from the info XML. It stays null when that
    /// element is absent.
    /// </summary>
    private Dictionary<string,string> LocalizedNames;
    
    public string NotesFilePath
    {
        get
        {
            return $"{path}/melody.mid";
        }
    }
    
    public string MelodyFilePath
    {
        get
        {
            return $"{path}/{getAudioFileName("melody")}";
        }
    }

    public string BackingFilePath
    {
        get
        {
            return $"{path}/{getAudioFileName("backing")}";
        }
    }

    /// <summary>
    /// Names from the info file win. Otherwise Main songs look up "track &lt;last path segment&gt;"
    /// with no fallback, while other groups look up their full path and fall back to the XML name.
    /// </summary>
    public string GetTranslatedName()
    {
        if (LocalizedNames != null)
        {
            var localeZone = Language.CurrentZone.ToZoneName();
            if (LocalizedNames.TryGetValue(localeZone, out var trackName))
                return trackName;
        }
        
        if (Group == SongGroup.Main)
        {
            var fileTitle = Path.GetFileName(path);
            return Language.Get($"track {fileTitle}");
        }
        else
        {
            if (Language.TryGet(path, out var translation) == false)
                return name;
            
            return translation;
        }
    }
    
    /// <summary>
    /// Resources assets are addressed without an extension and folder songs use .ogg. Other origins
    /// get null, which interpolates as an empty file name.
    /// </summary>
    private string getAudioFileName(string name)
    {
        return Origin switch
        {
            SongOrigin.Resources => name,
            SongOrigin.Folder => $"{name}.ogg",
            _ => null,
        };
    }
    
    public static List<SongInfo> LoadMain()
    { 
        var songs = getFromResources("Songs/Main");

        foreach (var song in songs)
            song.Group = SongGroup.Main;
        
        return songs;
    }

    public static List<SongInfo> LoadExtraFromPack(string packName)
    {
        var songs = getPackFromAssetBundles(packName);
        
        // List.Sort is not stable, so songs of equal level may come out in any order.
        songs.Sort((s1, s2) => s1.level.CompareTo(s2.level));

        foreach (var song in songs)
            song.Group = SongGroup.Extra;
        
        return songs;
    }

    public static List<SongInfo> LoadCustom()
    {
        var songs = getFromFolder("Music/Custom");

        foreach (var song in songs)
            song.Group = SongGroup.Custom;
        
        return songs;
    }

    public static SongInfo LoadSingleMain(string name)
    {
        return loadSingleFromResources("Songs/Main/" + name);
    }
    
    private static List<SongInfo> getFromResources(string folder)
    {
        // The list asset holds one song subfolder name per line. A missing list or info asset
        // throws here.
        var songsList = ((TextAsset)Resources.Load(folder + "/list", typeof(TextAsset))).text.Trim().Split('\n');
        var songs = new List<SongInfo>();

        foreach (var songIdentifier in songsList)
        {
            var song = loadSingleFromResources(folder + "/" + songIdentifier);
            songs.Add(song);
        }

        return songs;
    }
    
    private static List<SongInfo> getPackFromAssetBundles(string packName)
    {
        var songs = new List<SongInfo>();

        foreach (var bundleIdentifier in MusicDlcManager.IterateSongsFromPack(packName))
        {
            var song = loadSingleFromAssetBundles(bundleIdentifier);
            songs.Add(song);
        }

        return songs;
    }
    
    private static List<SongInfo> getFromFolder(string folder)
    {
        var songs = new List<SongInfo>();
        
        // A missing custom folder is not an error and gives an empty list.
        if (UnifiedIO.Directory.Exists(folder) == false)
            return songs;
        
        var list = UnifiedIO.Directory.GetDirectories(folder);

        foreach (var directoryName in list)
        {
            // Any failure while loading one directory, such as a missing or malformed info.xml,
            // drops only that directory.
            try
            {
                var song = loadSingleFromFolder(folder + "/" + directoryName);
                songs.Add(song);
            }
            catch (Exception)
            {
                // not a song: skip the folder
            }
        }
        
        return songs;
    }

    private static SongInfo loadSingleFromResources(string path)
    {
        var text = Resources.Load<TextAsset>($"{path}/info").text;
        var xdoc = System.Xml.Linq.XDocument.Parse(text);

        var song = getFromXDocument(xdoc);
        
        song.path = path;
        song.Origin = SongOrigin.Resources;
        return song;
    }
    
    private static SongInfo loadSingleFromAssetBundles(string path)
    {
        var asset = MusicDlcManager.GetSongInfo(path);
        var xdoc = System.Xml.Linq.XDocument.Parse(asset.text);

        var song = getFromXDocument(xdoc);
        
        song.path = path;
        song.Origin = SongOrigin.AssetBundle;
        return song;
    }
    
    private static SongInfo loadSingleFromFolder(string path)
    {
        System.Xml.Linq.XDocument xdoc;
        
        using (var stream = UnifiedIO.File.GetReadStream($"{path}/info.xml"))
        {
            xdoc = System.Xml.Linq.XDocument.Load(stream);
        }

        var song = getFromXDocument(xdoc);
        
        song.path = path;
        song.Origin = SongOrigin.Folder;
        return song;
    }

    private static SongInfo getFromXDocument(System.Xml.Linq.XDocument xdoc)
    {
        var song = new SongInfo();
        
        // name and artist must each appear exactly once or Single throws. The other fields are
        // optional and default to 0.
        song.name = xdoc.Root.Elements("name").Single().Value;
        song.artist = xdoc.Root.Elements("artist").Single().Value;
        var el = xdoc.Root.Elements("level");
        song.level = el != null && el.Any() ? int.Parse(el.FirstOrDefault().Value) : 0;
        el = xdoc.Root.Elements("sublevel");
        song.sublevel = el != null && el.Any() ? int.Parse(el.FirstOrDefault().Value) : 0;
        el = xdoc.Root.Elements("PreviewStartTime");
        // Integers parse with the current culture, while preview times use the invariant culture
        // so "12.5" reads the same everywhere.
        song.PreviewStartTime = el != null && el.Any() ? float.Parse(el.FirstOrDefault().Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
        el = xdoc.Root.Elements("PreviewEndTime");
        // Without an explicit end, a nonzero start gets a 10-second window, so start 30 gives end
        // 40. A zero start leaves the end at 0.
        song.PreviewEndTime = el != null && el.Any() ? float.Parse(el.FirstOrDefault().Value, System.Globalization.CultureInfo.InvariantCulture) :
            song.PreviewStartTime == 0 ? 0 : song.PreviewStartTime + 10;
        
        var locNamesEl = xdoc.Root.Element("LocalizedNames");
        if (locNamesEl != null)
        {
            song.LocalizedNames = new();
            
            foreach (var sub in locNamesEl.Elements())
            {
                // Each child's element name becomes the zone key, and a repeated name makes
                // Dictionary.Add throw.
                song.LocalizedNames.Add(sub.Name.LocalName, sub.Value);
            }
        }

        return song;
    }
}
