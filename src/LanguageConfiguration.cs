/*
 * Builds on first call the list of zones whose language file Resources can load, then hands out a
 * copy on each call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LanguageConfiguration
{
	private static List<LanguageZone> enabledLanguages;

	// The languages that have a language file, each once.
	public static List<LanguageZone> GetEnabledLanguages()
	{
		if (enabledLanguages == null)
		{
			enabledLanguages = new List<LanguageZone>();
			foreach (LanguageZone zone in Enum.GetValues(typeof(LanguageZone)))
			{
				// Enum.GetValues also yields the aliases (DeDe is German), so Contains skips those
				// repeats.
				if (!enabledLanguages.Contains(zone) && Resources.Load<TextAsset>(Language.GetFilePath(zone)) != null)
				{
					enabledLanguages.Add(zone);
				}
			}
		}
		return new List<LanguageZone>(enabledLanguages);
	}
}
