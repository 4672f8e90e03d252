using System;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.SceneManagement;

using System.IO;

/// <summary>
/// Static facade over one scene instance. It loads DLC bundles, caches them by id and drives
/// downloads. Every static member uses instance, which stays null in the no-internet build.
/// </summary>
public class MusicDlcManager : MonoBehaviour
{
	public AssetBundleDownloader MusicBundleDownloader;

	[SerializeField]
	private Sprite defaultCoverSprite = null;

	private readonly Dictionary<string, AssetBundleCacheItem> assetBundleCache = new Dictionary<string, AssetBundleCacheItem>();
	private static MusicDlcManager instance = null;

	private const string relativeDlcPath = "Music/DLC/";
	private static string baseDownloadUrl;
	private static string downloadParameters;
	private static string downloadUrl;

	private void Awake()
	{
		if (Defines.NO_INTERNET_VERSION)
		{
			return;
		}
		if (instance == null)
        {
			instance = this;
			// Only the first instance subscribes, so cleanup runs once per unloaded scene.
			SceneManager.sceneUnloaded += OnSceneUnloaded;
			baseDownloadUrl = ProtectedData.GetDLCBlobLink();
			downloadParameters = ProtectedData.GetDLCBlobParameters();
			// File downloads use the base link plus the platform folder and a slash; list updates
			// also receive the base link itself.
			downloadUrl = baseDownloadUrl + GetFolderName() + '/';
		}
		else
        {
			Debug.LogError("MusicDlcManager already has an instance");
        }
	}

	private static string GetFolderName()
	{
		return "Desktop";
	}

	#region GetAssets

	/// <summary>
	/// Extract the .info file from the DLC song.
	/// </summary>
	/// <param name="path">Relative path to DLC song folder</param>
	public static TextAsset GetSongInfo(string path)
	{
		// A bundle id is the path plus a suffix: "Pack/Song" with "/info" loads asset "info" from
		// bundle "Pack/Song/info".
		return getAsset<TextAsset>(path, "/info", "info");
	}

	/// <summary>
	/// Extract the .info file from the DLC song pack.
	/// </summary>
	/// <param name="path">Relative path to DLC pack folder</param>
	public static TextAsset GetPackInfo(string path)
	{
		return getAsset<TextAsset>(path, "/base", "packInfo");
	}

	public static TextAsset GetMidi(string path)
	{
		// The MIDI is stored in the content bundle under the name "melody.mid.bytes".
		return getAsset<TextAsset>(path, "/content", "melody.mid.bytes");
	}

	/// <summary>
	/// Extract music audio AudioClip for DLC song at given path.
	/// </summary>
	/// <param name="path">Relative path to DLC song folder</param>
	public static AudioClip GetBacking(string path)
	{
		return getAsset<AudioClip>(path, "/content", "backing");
	}

	/// <summary>
	/// Extract melody audio AudioClip for DLC song at given path.
	/// </summary>
	/// <param name="path">Relative path to DLC song folder</param>
	public static AudioClip GetMelody(string path)
	{
		return getAsset<AudioClip>(path, "/content", "melody");
	}

	/// <summary>
	/// Extract audio clip for DLC song preview at given path.
	/// </summary>
	/// <param name="path">Relative path to DLC song folder</param>
	public static AudioClip GetPreview(string path)
	{
		return getAsset<AudioClip>(path, "/preview", "preview");
	}

	/// <summary>
	/// Extract the score text asset from the DLC song at the given path.
	/// </summary>
	/// <param name="path">Relative path to DLC song folder</param>
	public static TextAsset GetScore(string path)
	{
		return getAsset<TextAsset>(path, "/content", "score");
	}

	/// <summary>
	/// Extract the song illustration from the DLC song at the given path.
	/// </summary>
	/// <param name="path">Relative path to DLC song folder</param>
	public static Texture2D GetIllustration(string path)
	{
		return getAsset<Texture2D>(path, "/content", "illustration");
	}

	public static Texture2D GetDefaultIllustration()
	{
		string defaultIllustationPath = "Textures/Logo/Flute Master Logo";

		// Tries the texture named for the current language zone first, then the unlocalized one.
		Texture2D illustration = Resources.Load<Texture2D>(defaultIllustationPath + " " + Language.CurrentZone.ToZoneName());
		if (illustration == null)
		{
			illustration = Resources.Load<Texture2D>(defaultIllustationPath);
		}
		return illustration;
	}

	/// <summary>
	/// Extract the pack illustration from the DLC song pack at the given path.
	/// </summary>
	/// <param name="path">Relative path to DLC song pack folder</param>
	public static Sprite GetCoverFront(string path)
	{
		Sprite result = null;
		try
		{
			// Any exception, or a missing sprite, falls back to defaultCoverSprite.
			result = getAsset<Sprite>(path, "/base", "CoverFront");
		}
		catch
		{

		}
		if (result == null)
		{
			result = instance.defaultCoverSprite;
		}
		return result;
	}

	/// <summary>
	/// Extract the other side pack illustration from the DLC song pack at the given path.
	/// </summary>
	/// <param name="path">Relative path to DLC song pack folder</param>
	public static Sprite GetCoverBack(string path)
	{
		Sprite result = null;
		try
		{
			// Any exception, or a missing sprite, falls back to defaultCoverSprite.
			result = getAsset<Sprite>(path, "/base", "CoverBack");
		}
		catch
		{

		}
		if (result == null)
		{
			result = instance.defaultCoverSprite;
		}
		return result;
	}

	#endregion

	/// <summary>
	/// Unloads all asset bundles that are not in use.
	/// </summary>
	public static void UnloadUnusedBundles()
	{
		if (instance.assetBundleCache.Count == 0)
		{
			return;
		}

		HashSet<string> unusedBundleIds = GetUnusedBundleIds();

		if (unusedBundleIds == null || unusedBundleIds.Count == 0)
		{
			return;
		}

		// Ids are collected first because the dictionary cannot change while its keys are
		// enumerated.
		foreach (string bundleId in unusedBundleIds)
		{
			// Unload(true) also destroys every asset already loaded from the bundle.
			instance.assetBundleCache[bundleId].assetBundle.Unload(true);
			instance.assetBundleCache.Remove(bundleId);
		}
	}

	/// <summary>
	/// Looks for all bundles that are loaded but not in use.
	/// </summary>
	/// <returns>List of bundle IDs.</returns>
	private static HashSet<string> GetUnusedBundleIds()
	{
		// Stays null when every bundle is in use, and callers treat null as empty.
		HashSet<string> unusedIds = null;
		foreach (string bundleId in instance.assetBundleCache.Keys)
		{
			if (!IsBundleInUse(bundleId))
			{
				if (unusedIds == null)
				{
					unusedIds = new HashSet<string>();
				}
				unusedIds.Add(bundleId);
			}
		}

		return unusedIds;
	}

	/// <summary>
	/// Checks whether the bundle is being used.
	/// </summary>
	/// <param name="bundleId"> ID of the bundle to check for </param>
	private static bool IsBundleInUse(string bundleId)
	{
		// A substring test: any bundle id containing the current pack id counts as in use. With no
		// current pack, nothing is in use.
		return Overlord.PackInfo != null && bundleId.Contains(Overlord.PackInfo.Id);
	}

	/// <summary>
	/// Check if the pack base bundle and the info files of all its songs are downloaded.
	/// </summary>
	/// <param name="packId">Pack to check</param>
	public static bool HasPackBasicFiles(string packId)
	{
		// Requires the pack's base bundle plus an info file for every song whose content id is
		// listed.
		return UnifiedIO.File.Exists(Path.Combine(relativeDlcPath, packId, "base"))
				&& HasSongInfosFromPack(packId);
	}

	/// <summary>
	/// Checks whether the Library finished downloading and processing the DownloadItems.
	/// </summary>
	/// <returns>true when finished, otherwise false.</returns>
	public static bool HasFinishedAllDownloads()
	{
		return instance.MusicBundleDownloader.HasFinishedAllDownloads();
	}

	/// <summary>
	/// Downloads files associated with the given song pack.
	/// </summary>
	/// <param name="packId"> Pack to download. </param>
	public static void DownloadPack(string packId)
	{
		// Refreshes the list first, then queues the pack's non-preview files, and only if the user
		// owns the pack.
		instance.StartCoroutine(updateListAndDownloadFiles(a => a.StartsWithFast(packId) && !isPreviewFile(a) && Userdata.HasSpecificDlc(packId)));
	}

	/// <summary>
	/// Check if any songs from pack is currently downloading.
	/// </summary>
	/// <param name="packId">Pack name to check</param>
	public static bool IsDownloadingPack(string packId)
	{
		List<Download> downloads = instance.MusicBundleDownloader.GetDownloadList();
		for (int i = 0; i < downloads.Count; i++)
		{
			// Counts only live, unfinished, unfailed, non-preview downloads under the pack prefix.
			if (!downloads[i].isDisposed &&
				!downloads[i].isDone &&
				!downloads[i].hasFailed &&
				downloads[i].Id.StartsWithFast(packId) &&
				!isPreviewFile(downloads[i].Id))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Iterates over all fully downloaded song names of a given pack.
	/// </summary>
	/// <param name="packName">Pack's name.</param>
	public static IEnumerable<string> IterateSongsFromPack(string packName)
	{
		List<string> idList = instance.MusicBundleDownloader.GetIdList(relativeDlcPath);
		for (int i = 0; i < idList.Count; i++)
		{
			// A song counts once its content id is listed. The file part is dropped, so
			// "Pack/Song/content" yields "Pack/Song".
			if (idList[i].StartsWithFast(packName) && idList[i].EndsWithFast("content"))
			{
				yield return getSongId(idList[i]);
			}
		}
	}

	public static List<string> GetPackList()
	{
		List<string> idList = instance.MusicBundleDownloader.GetIdList(relativeDlcPath);
		List<string> resultPackList = new List<string>();
		for (int i = 0; i < idList.Count; i++)
		{
			// Each listed base id stands for one pack, so "Pack/base" yields "Pack".
			if (isPackInfoFile(idList[i]))
			{
				resultPackList.Add(getPackId(idList[i]));
			}
		}
		return resultPackList;
	}

	/// <summary>
	/// Check if a song has a preview file.
	/// </summary>
	/// <param name="songPath">Path (consists of name of the pack on DLC folder with the song folder on DLC/PACK folder) to DLC file</param>
	public static bool HasPreviewFile(string songPath)
	{
		string fileId = songPath + "/preview";
		// A preview counts only if its file exists and the list does not mark it outdated.
		return UnifiedIO.File.Exists(Path.Combine(relativeDlcPath, fileId))
				&& !instance.MusicBundleDownloader.GetOutdatedIdList(relativeDlcPath).Contains(fileId);
	}

	/// <summary>
	/// Check if a song info file is downloaded for all songs in a pack
	/// </summary>
	/// <param name="packId">Pack to check</param>
	public static bool HasSongInfosFromPack(string packId)
	{
		foreach (string songName in IterateSongsFromPack(packId))
		{
			if (!UnifiedIO.File.Exists(Path.Combine(relativeDlcPath, songName, "info")))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Check if pack is downloaded.
	/// </summary>
	/// <param name="packId">Pack to check</param>
	public static bool HasPackFiles(string packId)
	{
		// True when every listed non-preview file of the pack exists locally, including when no
		// file of the pack is listed.
		List<string> allIds = instance.MusicBundleDownloader.GetIdList(relativeDlcPath);
		for (int i = 0; i < allIds.Count; i++)
		{
			string idFile = allIds[i];
			if (idFile.StartsWithFast(packId) &&
				!isPreviewFile(idFile) &&
				!UnifiedIO.File.Exists(Path.Combine(relativeDlcPath, idFile)))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Checks if the dlc list has been locally updated after a dlc refresh.
	/// </summary>
	public static bool HasUpdatedDlcList()
	{
		return instance.MusicBundleDownloader.HasUpdatedDlcList();
	}

	/// <summary>
	/// Gets the current download queue.
	/// </summary>
	public List<Download> GetDownloadList()
	{
		return instance.MusicBundleDownloader.GetDownloadList();
	}

	public static void UpdateDlcList(Action onUpdated = null)
	{
		instance.StartCoroutine(instance.MusicBundleDownloader.UpdateList(relativeDlcPath, downloadUrl, baseDownloadUrl, downloadParameters, onUpdated));
	}

	/// <summary>
	/// Make the DownloadItemController download all song packs basic files (info, base).
	/// </summary>
	public static void UpdateStore()
	{
		instance.StartCoroutine(updateListAndDownloadFiles(a => isPackBasicFile(a)));
	}

	/// <summary>
	/// Make the DownloadItemController download updatable songpack song files.
	/// </summary>
	public static void UpdatePacks()
	{
		// just a temp Dictionary created to avoid repeated calls on the loops.
		Dictionary<string, bool> canUpdateCache = new Dictionary<string, bool>();
		// pack Id => true / false (can or cannot download or update pack)

		instance.StartCoroutine(updateListAndDownloadFiles(a =>
		{
			bool canUpdate = false;
			string packName = getPackId(a);

			if (!canUpdateCache.TryGetValue(packName, out canUpdate))
			{
				// Only owned packs that are already fully present get updates. The result is
				// computed once per pack for this call.
				canUpdate = Userdata.HasSpecificDlc(packName) && HasPackFiles(packName);
				canUpdateCache.Add(packName, canUpdate);
			}

			return canUpdate && !isPreviewFile(a);
		}));
	}

	/// <summary>
	/// Make the DownloadItemController download song packs specified files.
	/// </summary>
	public static void DownloadPacks(List<string> packIds)
	{
		instance.StartCoroutine(updateListAndDownloadFiles(a =>
		{
			// A file qualifies when it belongs to any requested pack the user owns.
			for (int i = 0; i < packIds.Count; i++)
			{
				if (a.StartsWithFast(packIds[i]) &&
					!isPreviewFile(a) &&
					Userdata.HasSpecificDlc(packIds[i]))
				{
					return true;
				}
			}
			return false;
		}));
	}

	/// <summary>
	/// Make the DownloadItemController download preview of given song.
	/// </summary>
	/// <param name="fileId">Song path such as Pack/Song</param>
	public static void DownloadPreviewFile(string fileId)
	{
		// Queues only the exact preview id and does not refresh the list first.
		instance.MusicBundleDownloader.DownloadRequestedFiles(relativeDlcPath, downloadUrl, downloadParameters, a => a == fileId + "/preview", false);
	}

	/// <summary>
	/// Evaluates the download progress of the dlc list.
	/// </summary>
	/// <returns>A DownloadProgress item.</returns>
	public static DownloadProgress DlcListDownloadProgress()
	{
		return downloadProgress(a => a == AssetBundleDownloader.dlcListFileName);
	}

	/// <summary>
	/// Evaluates the download progress of a pack.
	/// </summary>
	/// <param name="packId">The id of the pack.</param>
	/// <returns>A DownloadProgress item.</returns>
	public static DownloadProgress PackDownloadProgress(string packId)
	{
		return downloadProgress(a => a.StartsWithFast(packId));
	}

	/// <summary>
	/// Evaluates the download progress of all downloads.
	/// </summary>
	/// <returns>A DownloadProgress item.</returns>
	public static DownloadProgress TotalDownloadProgress()
	{
		return downloadProgress(a => true);
	}

	/// <summary>
	/// Evaluates the download progress of a song preview.
	/// </summary>
	/// <param name="songPath">The song id.</param>
	/// <returns>A DownloadProgress item.</returns>
	public static DownloadProgress PreviewDownloadProgress(string songPath)
	{
		return downloadProgress(a => a == songPath + "/preview");
	}

	/// <summary>
	/// Tries to cancel the download of the preview of a song.
	/// </summary>
	/// <param name="songPath">The song id.</param>
	public static bool CancelPreviewDownload(string songPath)
	{
		return instance.MusicBundleDownloader.CancelAndRemoveDownload(songPath + "/preview");
	}

	/// <summary>
	/// Check if any pack file is outdated.
	/// </summary>
	public static bool HasUpdates()
	{
		List<string> outdatedIds = instance.MusicBundleDownloader.GetOutdatedIdList(relativeDlcPath);
		for (int i = 0; i < outdatedIds.Count; i++)
		{
			string idFile = outdatedIds[i];
			string packName = getPackId(idFile);

			// && binds tighter than ||. Basic files always count; other files count only when they
			// are not previews and belong to an owned, fully present pack.
			if (isPackBasicFile(idFile) || Userdata.HasSpecificDlc(packName) && HasPackFiles(packName) && !isPreviewFile(idFile))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Deletes all files of a song pack.
	/// </summary>
	/// <param name="packId">Pack to delete</param>
	public static void DeletePack(string packId)
	{
		// The pack's info, base and preview files are kept.
		instance.MusicBundleDownloader.DeleteFiles(relativeDlcPath, a => a.StartsWithFast(packId) && !isPackBasicFile(a) && !isPreviewFile(a));
	}

	/// <summary>
	/// Deletes all files from the DLC folder.
	/// </summary>
	public static void DeleteDlcFolder(bool clearVisited = true)
	{
		// The current pack is cleared first, so UnloadUnusedBundles frees every cached bundle
		// before any file is deleted.
		Overlord.PackInfo = null;
		UnloadUnusedBundles();
		instance.MusicBundleDownloader.CancelAndRemoveAllDownloads();
		instance.MusicBundleDownloader.ClearDlcListLocalCache();

		string directory = relativeDlcPath;
		// Trailing separators are trimmed ("Music/DLC/" becomes "Music/DLC") before the directory
		// check.
		directory = directory.TrimEnd(System.IO.Path.DirectorySeparatorChar);
		directory = directory.TrimEnd(System.IO.Path.AltDirectorySeparatorChar);

		if (UnifiedIO.Directory.Exists(directory))
		{
			UnifiedIO.Directory.Delete(directory);
		}

		// THIS CLEARS THE VISITED SONGS OF THE DLC FOLDER
		if (clearVisited)
		{
			VisitedPacksData.ClearVisitedPacks();
		}
	}

	/// <summary>
	/// Gets the pack Id of the last modified pack.
	/// </summary>
	/// <returns>The pack Id.</returns>
	public static string GetLatestPackId()
	{
		// An empty string means no pack base file is listed.
		string latestId = instance.MusicBundleDownloader.GetLastestId(relativeDlcPath, isPackInfoFile);
		if (!string.IsNullOrEmpty(latestId))
		{
			return getPackId(latestId);
		}
		else
		{
			return "";
		}
	}

	/// <summary>
	/// Creates song id from path to song content file.
	/// </summary>
	/// <param name="id">Path (which contains pack/song/file.ext) to song related file</param>
	private static string getSongId(string id)
	{
		// Drops the last segment: "Pack/Song/content" gives "Pack/Song". An id without '/' throws.
		return id.Substring(0, id.LastIndexOf('/'));
	}

	/// <summary>
	/// Creates pack id from path to song related file.
	/// </summary>
	/// <param name="id">Path (which contains pack/song/file.ext) to song related file</param>
	private static string getPackId(string id)
	{
		// Keeps the first segment: "Pack/Song/content" gives "Pack". An id without '/' throws.
		return id.Substring(0, id.IndexOf('/'));
	}

	/// <summary>
	/// Selects pack basic song files content.
	/// </summary>
	/// <param name="fileId">Path (which contains pack/song/file.ext) to song related file</param>
	private static bool isPackBasicFile(string fileId)
	{
		// Suffix test, so any id ending in "info" or "base" counts, including each song's info
		// file.
		return fileId.EndsWithFast("info") || fileId.EndsWithFast("base");
	}

	/// <summary>
	/// Selects preview files.
	/// </summary>
	private static bool isPreviewFile(string fileId)
	{
		return fileId.EndsWithFast("preview");
	}

	/// <summary>
	/// Selects pack base files.
	/// </summary>
	/// <param name="fileId">Path (which contains pack/song/file.ext) to song related file</param>
	private static bool isPackInfoFile(string fileId)
	{
		return fileId.EndsWithFast("base");
	}

	/// <summary>
	/// Averages progress over matching live downloads. Failed ones count in the divisor but add
	/// nothing: 1.0, 0.5 and one failed give 0.5.
	/// </summary>
	private static DownloadProgress downloadProgress(Func<string, bool> filter)
	{
		DownloadProgress result = new DownloadProgress();
		int count = 0;
		bool hasFailed = false;
		bool allDone = true;
		List<Download> downloads = instance.MusicBundleDownloader.GetDownloadList();

		for (int i = 0; i < downloads.Count; i++)
		{
			if (downloads[i].isDisposed || !filter(downloads[i].Id))
			{
				continue;
			}

			count++;

			if (downloads[i].hasFailed)
			{
				hasFailed = true;
				continue;
			}
			result.Progress += downloads[i].progress;
			if (!downloads[i].isDone)
			{
				allDone = false;
			}
		}

		if (count > 0)
		{
			if (count > 1)
				result.Progress /= count;

			// Completed needs the average to reach 1. Failed needs a failure with all others done;
			// anything else is Downloading.
			if (result.Progress >= 1f)
			{
				result.State = DownloadState.Completed;
			}
			else if (hasFailed && allDone)
			{
				result.State = DownloadState.Failed;
			}
			else
			{
				result.State = DownloadState.Downloading;
			}

		}
		else
		{
			result.State = DownloadState.NotDownloading;
		}

		return result;
	}

	/// <summary>
	/// Make MusicBundleDownloader download on user requested files.
	/// </summary>
	/// <param name="filter">Filter function that is called on each queued file download.</param>
	private static IEnumerator updateListAndDownloadFiles(Func<string, bool> filter)
	{
		// Waits for the list update so the filter runs over current ids.
		yield return instance.StartCoroutine(instance.MusicBundleDownloader.UpdateList(relativeDlcPath, downloadUrl, baseDownloadUrl, downloadParameters, null));

		instance.MusicBundleDownloader.DownloadRequestedFiles(relativeDlcPath, downloadUrl, downloadParameters, filter, true);
	}

	#region Assets

	/// <summary>
	/// Gets asset file from saved song bundles, already loaded bundle or newly loaded bundle according to file existence.
	/// </summary>
	/// <typeparam name="T">Generic type of the custom asset</typeparam>
	/// <param name="path">Relative path (folder name on DLC folder + contained folder on that DLC folder) to bundle file</param>
	/// <param name="bundleName">Bundle name suffix (i.e. /info, /content)</param>
	/// <param name="assetName">Asset name which identifies the custom asset file in the bundle file</param>
	private static T getAsset<T>(string path, string bundleName, string assetName) where T : UnityEngine.Object
	{
		AssetBundle assetBundle = getAssetBundleFromCache(path + bundleName);
		return assetBundle != null ? assetBundle.LoadAsset<T>(assetName) : null;
	}

	/// <summary>
	/// Gets asset bundle from saved bundles.
	/// </summary>
	/// <param name="id">Path (which contains pack/song/file.ext) to song related file</param>
	private static AssetBundle getAssetBundleFromCache(string id)
	{
		AssetBundleCacheItem assetBundleCacheItem = null;                           // cache item of any would-be-listed-and-cached song asset bundle derived from the parameter id
		if (!instance.assetBundleCache.TryGetValue(id, out assetBundleCacheItem))   // TryGetValue will return null on asset bundle cache miss
		{
			AssetBundle assetBundle = instance.MusicBundleDownloader.GetAssetBundle(id, relativeDlcPath);      // will return null for missing asset bundle reference
			// A missing bundle is not cached, so later calls try to load it again.
			if (assetBundle != null)
			{
				assetBundleCacheItem = new AssetBundleCacheItem() { assetBundle = assetBundle };            // will be cached into the asset bundle cache dictionary and returned
				instance.assetBundleCache[id] = assetBundleCacheItem;
			}
		}
		if (assetBundleCacheItem != null)
		{
			assetBundleCacheItem.lastUsed = DateTime.UtcNow.Ticks;
			return assetBundleCacheItem.assetBundle;
		}
		return null;
	}

	#endregion

	private static void OnSceneUnloaded(Scene scene)
	{
		// Leaving the music selection scene frees the bundles of every pack except the current
		// one.
		if (scene.name == "Music Selection")
		{
			UnloadUnusedBundles();
		}
	}
}
