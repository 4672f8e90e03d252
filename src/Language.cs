/*
 * Texts load lazily: the first read calls EnsureLoaded, which picks the zone and hands it to
 * LoadTexts. LoadTexts replaces both dictionaries and sets currentZone. Load reloads on demand,
 * may store the zone as the preference, then raises OnLanguageChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

// The texts of the current language, from the file Resources/Languages/<zone name> (a JSON object: key -> text,
// or key -> list of texts for GetList). The preferred language is kept in Internal/language.txt.
public static class Language
{
	private const string PreferredLanguagePath = "Internal/language.txt";

	private static Dictionary<string, string> texts;
	private static Dictionary<string, List<string>> lists;
	private static LanguageZone currentZone;

	public static event Action OnLanguageChanged;

	public static LanguageZone CurrentZone
	{
		get
		{
			EnsureLoaded();
			return currentZone;
		}
	}

	public static void Load(LanguageZone zone, bool setAsPreferred = true)
	{
		LoadTexts(zone);
		if (setAsPreferred)
		{
			UnifiedIO.Directory.Create("Internal");
			// Writes currentZone rather than the zone passed in, so a fallback to English is what
			// gets stored.
			UnifiedIO.File.WriteText(PreferredLanguagePath, currentZone.ToZoneName());
		}
		OnLanguageChanged?.Invoke();
	}

	public static string Get(string key)
	{
		EnsureLoaded();
		// A missing key comes back as the key itself.
		return texts.TryGetValue(key, out string text) ? text : key;
	}

	public static bool TryGet(string key, out string text)
	{
		EnsureLoaded();
		return texts.TryGetValue(key, out text);
	}

	public static List<string> GetList(string key)
	{
		EnsureLoaded();
		// Returns a copy, so callers cannot change the cached list; a missing key gives an empty
		// list.
		return lists.TryGetValue(key, out List<string> list) ? new List<string>(list) : new List<string>();
	}

	public static IEnumerable<char> CalculateUniqueCharacters()
	{
		EnsureLoaded();
		// The distinct characters of every text and every list item.
		return texts.Values.Concat(lists.Values.SelectMany(list => list)).SelectMany(text => text).Distinct();
	}

	internal static string GetFilePath(LanguageZone zone)
	{
		return "Languages/" + zone.ToZoneName();
	}

	private static void EnsureLoaded()
	{
		if (texts != null)
		{
			return;
		}
		LanguageZone zone = LanguageZone.English;
		if (UnifiedIO.File.Exists(PreferredLanguagePath))
		{
			string zoneName = UnifiedIO.File.ReadText(PreferredLanguagePath).Trim();
			// A stored name is kept only if it matches an enabled language; otherwise English
			// stays.
			foreach (LanguageZone enabled in LanguageConfiguration.GetEnabledLanguages())
			{
				if (enabled.ToZoneName() == zoneName)
				{
					zone = enabled;
				}
			}
		}
		LoadTexts(zone);
	}

	// A language without a file falls back to English.
	private static void LoadTexts(LanguageZone zone)
	{
		TextAsset file = Resources.Load<TextAsset>(GetFilePath(zone));
		if (file == null)
		{
			zone = LanguageZone.English;
			file = Resources.Load<TextAsset>(GetFilePath(zone));
		}
		texts = new Dictionary<string, string>();
		lists = new Dictionary<string, List<string>>();
		foreach (JProperty entry in JObject.Parse(file.text).Properties())
		{
			// Arrays go to lists, and every other value is cast to a string.
			if (entry.Value.Type == JTokenType.Array)
			{
				lists[entry.Name] = entry.Value.Values<string>().ToList();
			}
			else
			{
				texts[entry.Name] = (string)entry.Value;
			}
		}
		currentZone = zone;
	}
}
