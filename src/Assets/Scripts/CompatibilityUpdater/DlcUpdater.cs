/*
 * Compatibility step for installs last run below version 33500 that still have a Music/DLC folder.
 * It finds the packs there that have files, asks the user whether to re-download them, and
 * suspends the coroutine until the user answers either way. It does nothing when
 * Defines.NO_INTERNET_VERSION is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DlcUpdater : CompatibilityUpdater
{
	public override IEnumerator ExecuteUpdate(int lastRunVersion)
	{
        if (Defines.NO_INTERNET_VERSION)
            yield break;

        if (lastRunVersion < 33500 && UnifiedIO.Directory.Exists("Music/DLC"))
		{
			List<string> packsList = GetPacksForDownload();

			if (packsList.Count > 0)
			{
				yield return DownloadAndWaitForDialog(packsList);
            }
		}
	}

	private static List<string> GetPacksForDownload()
	{
		List<string> packsList = new List<string>();

        // Only the first level of folders is scanned; each folder name is taken as a pack name.
        foreach (string path in UnifiedIO.Directory.GetDirectories("Music/DLC", null, SearchOption.TopDirectoryOnly))
        {
			// path includes "Music/DLC/"
			string pack = Path.GetFileName(path);

			if (MusicDlcManager.HasPackFiles(pack))
			{
				packsList.Add(pack);
			}
		}

		return packsList;
	}

	private static IEnumerator DownloadAndWaitForDialog(List<string> packsList)
	{
		// Both dialog buttons set this flag, which ends the wait loop below.
		bool canContinue = false;
		ConfirmationDialog.Create(string.Format(Language.Get("re-downloading-dlcs"), Language.Get("app-name")),
			() =>
			{
				// The pack names were collected before this call deletes the DLC folder, so the
				// download list survives the deletion.
				MusicDlcManager.DeleteDlcFolder(false);
				MusicDlcManager.DownloadPacks(packsList);
				canContinue = true;
			},
			() =>
			{
				canContinue = true;
			}, null, null);

		while (!canContinue)
		{
			yield return null;
		}
	}
}
