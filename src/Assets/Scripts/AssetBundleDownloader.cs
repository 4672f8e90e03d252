/*
 * Keeps a local JSON list of asset bundles in step with a remote list, then downloads bundles that
 * are missing or outdated and saves them under a relative path. UpdateList fetches the remote list
 * unless a successful check happened within the last hour, and if the remote LastUpdate is newer
 * it rebuilds the local list while keeping each bundle's LastLocalUpdate. DownloadRequestedFiles
 * then adds Download entries whose coroutines write the file and, on success, copy LastUpdate into
 * LastLocalUpdate. The cached local list and downloadList are shared by every method. Queued
 * downloads are started by one worker coroutine that respects the parallel limit and clears
 * finished entries a few seconds after the queue drains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnifiedIO;
using UnityEngine;
using Object = UnityEngine.Object;

public class AssetBundleDownloader : MonoBehaviour
{
    /// <summary>
    /// Checked only by the queue worker; with a value of 1, queued downloads run one after another,
    /// while downloads started with useQueue false ignore it.
    /// </summary>
    private const int maxParallelDownloads = 1;

    /// <summary>
    /// Used as the remote file name appended to listDownloadUrl, as the local file name under
    /// relativeDlcPath, and as the Download id of the list fetch.
    /// </summary>
    public const string dlcListFileName = "dlclist";

    /// <summary>
    /// Entries leave this list through tryDisposeAndRemove, clearFinishedDownloads or the cancel
    /// methods; disposed entries that are still present are skipped by tryGetDownload.
    /// </summary>
    private readonly List<Download> downloadList = new List<Download>();

    /// <summary>
    /// Filled lazily by getLocalList and then returned whatever path is passed, so a different
    /// relativeDlcPath only takes effect after ClearDlcListLocalCache.
    /// </summary>
    private AssetBundleList dlcListLocalCache;

    /// <summary>
    /// MinValue makes HasUpdatedDlcList false, so the first UpdateList call always fetches.
    /// </summary>
    private DateTime lastUpdateCheck = DateTime.MinValue;

    private readonly TimeSpan checkUpdateInterval = new TimeSpan(1, 0, 0);

    /// <summary>
    /// Raised and lowered by downloadFile around the wait for each request.
    /// </summary>
    private int numActiveDownloads;

    /// <summary>
    /// Keeps a single queue worker alive; extra worker coroutines exit at once.
    /// </summary>
    private bool isCheckingDownloads;

    public bool HasUpdatedDlcList()
    {
        // With a check at 10:00 UTC this is true at 10:59 and false from 11:00, so the next
        // UpdateList fetches again.
        return DateTime.UtcNow - lastUpdateCheck < checkUpdateInterval;
    }

    public IEnumerator UpdateList(string relativeDlcPath, string downloadUrl, string listDownloadUrl, string parameters, Action onUpdated = null)
    {
        if (HasUpdatedDlcList())
        {
            yield break;
        }

        // Loaded before the fetch so the comparison below runs against the cached copy that
        // updateLocalList edits in place.
        AssetBundleList dlcListLocal = getLocalList(relativeDlcPath);
        ExtendedWWW www = null;

        // If an earlier list download is still waiting or in progress it cannot be disposed, and
        // the coroutine ends without fetching.
        if (tryDisposeAndRemove(dlcListFileName))
        {
            // Stops a scheduled cleanup that could dispose the list download's request while this
            // coroutine is still reading its text.
            CancelInvoke("clearFinishedDownloads");

            Download dlcListDownload =
                new Download(dlcListFileName, downloadFile(dlcListFileName, listDownloadUrl, parameters, res => { www = res; }));

            // Must be in downloadList before its coroutine runs, because downloadFile looks the
            // entry up by id to attach its request.
            downloadList.Add(dlcListDownload);

            // Started directly, so the list fetch bypasses the queue and the parallel limit.
            yield return StartCoroutine(dlcListDownload.GetCoroutine());

            if (www == null)
            {
                Debug.LogError("WWW was null!");
            }
            else if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Error downloading dlclist | URL: " + www.url + " | Error: " + www.error);
            }
            else if (www.downloadHandler is null)
            {
                Debug.LogError("downloadHandler is null dlclist | See task #172 in Hack n Plan");
            }
            else
            {
                AssetBundleList dlcListRemote = customDeserializeList(www.text);
                
                // Update the local list if the remote list contains a newer version of any asset bundle
                if (dlcListLocal.LastUpdate < dlcListRemote.LastUpdate)
                {
                    updateLocalList(dlcListLocal, dlcListRemote, dlcListFileName, relativeDlcPath);
                }
                
                onUpdated?.Invoke();
                // Set only on success, so after any of the errors above the next call fetches
                // again instead of waiting an hour.
                lastUpdateCheck = DateTime.UtcNow;
            }
        }
    }

    public void DownloadRequestedFiles(string relativeDlcPath, string downloadUrl, string parameters, Func<string, bool> filter, bool useQueue = true)
    {
        AssetBundleList localList = getLocalList(relativeDlcPath);

        for (int i = 0; i < localList.AssetBundles.Count; i++)
        {
            AssetBundleInfo bundleInfo = localList.AssetBundles[i];

            if (!isValidBundleId(bundleInfo.Id))
            {
                Debug.LogError("Invalid asset bundle id: " + bundleInfo.Id);
                continue;
            }

            // Check if local version is newer than last update and if file was deleted
            if (bundleInfo.LastLocalUpdate.HasValue &&
                !(bundleInfo.LastLocalUpdate < bundleInfo.LastUpdate) &&
                File.Exists(relativeDlcPath + bundleInfo.Id))
            {
                continue;
            }

            // The filter runs first; tryDisposeAndRemove returns false while a download with the
            // same id is waiting or running, so no duplicate is started.
            if (filter(bundleInfo.Id) && tryDisposeAndRemove(bundleInfo.Id))
            {
                Download download =
                    new Download(bundleInfo.Id,
                        downloadAndSaveFile(bundleInfo.Id, relativeDlcPath, downloadUrl, parameters,
                            generateOnFinishedCallback(bundleInfo.Id, dlcListFileName, relativeDlcPath)));

                downloadList.Add(download);

                // Each call starts a worker, but the isCheckingDownloads guard lets only the first
                // one run; without the queue the download starts at once and is not counted
                // against the limit until its request starts.
                if (useQueue)
                    StartCoroutine(downloadListWorkerCoroutine());
                else
                    StartCoroutine(download.GetCoroutine());
            }
        }
    }

    /// <summary>
    /// Waiting entries count as unfinished; an empty list returns true.
    /// </summary>
    public bool HasFinishedAllDownloads()
    {
        foreach (Download download in downloadList)
        {
            if (!download.isDisposed && !download.isDone && !download.hasFailed)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Only finds entries that are not yet disposed; the request is disposed before the coroutine
    /// is stopped and the entry removed.
    /// </summary>
    public bool CancelAndRemoveDownload(string id)
    {
        Download download;

        if (tryGetDownload(id, out download))
        {
            download.Cancel();
            // Unity stops the coroutine only if it was started with this same enumerator instance,
            // which holds for both start paths above.
            StopCoroutine(download.GetCoroutine());
            downloadList.Remove(download);
            return true;
        }

        Debug.LogError("Couldn't find " + id + " in download list");
        return false;
    }

    public void CancelAndRemoveAllDownloads()
    {
        foreach (Download download in downloadList)
        {
            StopCoroutine(download.GetCoroutine());
            download.Cancel();
        }
        downloadList.Clear();
    }

    /// <summary>
    /// Forces the next getLocalList call to read the file again and the next UpdateList call to
    /// fetch.
    /// </summary>
    public void ClearDlcListLocalCache()
    {
        dlcListLocalCache = null;
        lastUpdateCheck = DateTime.MinValue;
    }

    /// <summary>
    /// The live list is returned, so callers see later changes and any edit they make affects the
    /// downloader.
    /// </summary>
    public List<Download> GetDownloadList()
    {
        return downloadList;
    }

    public AssetBundle GetAssetBundle(string id, string relativePath)
    {
        AssetBundle assetBundle = null;
        Download download;

        if (tryGetDownload(id, out download) && download.isDone)
        {
            // Disposed entries are skipped by tryGetDownload, and isDone is also true for failed
            // requests; bytes that are not a bundle give null and fall through to the disk load.
            assetBundle = AssetBundle.LoadFromMemory(download.GetBytes());
        }

        // Load from disk if download is null or assets bundle couldn't be loaded from the download's byte array
        if (assetBundle == null && File.Exists(relativePath + id))
        {
            // Existence is checked with the UnifiedIO relative path, but loading needs the full
            // path under persistentDataPath.
            assetBundle = AssetBundle.LoadFromFile(Application.persistentDataPath + '/' + relativePath + id);
        }

        return assetBundle;
    }

    /// <summary>
    /// Gets the ids of all downloaded asset bundles
    /// </summary>
    public List<string> GetIdList(string relativeDlcPath)
    {
        AssetBundleList localList = getLocalList(relativeDlcPath);

        List<string> idList = new List<string>();
        foreach (AssetBundleInfo assetBundle in localList.AssetBundles)
        {
            idList.Add(assetBundle.Id);
        }

        return idList;
    }

    /// <summary>
    /// Lists a bundle when both timestamps are set and the local one is older, or when its file is
    /// missing; a bundle with no LastLocalUpdate but an existing file is not listed.
    /// </summary>
    public List<string> GetOutdatedIdList(string relativeDlcPath)
    {
        AssetBundleList localList = getLocalList(relativeDlcPath);

        List<string> idList = new List<string>();
        foreach (AssetBundleInfo assetBundle in localList.AssetBundles)
        {
            if ((assetBundle.LastLocalUpdate != null && assetBundle.LastUpdate != null && assetBundle.LastLocalUpdate < assetBundle.LastUpdate) ||
                !File.Exists((relativeDlcPath + assetBundle.Id)))
            {
                idList.Add(assetBundle.Id);
            }
        }

        return idList;
    }

    /// <summary>
    /// A null LastLocalUpdate compares as false, so bundles never downloaded are skipped; on equal
    /// times the first bundle wins, and null is returned when none match.
    /// </summary>
    public string GetLastestId(string relativeDlcPath, Func<string, bool> filter)
    {
        AssetBundleList localList = getLocalList(relativeDlcPath);
        DateTime latest = DateTime.MinValue;
        string id = null;

        foreach (AssetBundleInfo assetBundle in localList.AssetBundles)
        {
            if (assetBundle.LastLocalUpdate > latest && filter(assetBundle.Id))
            {
                id = assetBundle.Id;
                latest = assetBundle.LastLocalUpdate.Value;
            }
        }

        return id;
    }

    public void DeleteFile(string path)
    {
        File.Delete(path);
    }

    /// <summary>
    /// Clearing LastLocalUpdate makes DownloadRequestedFiles fetch the bundle again and
    /// GetLastestId ignore it; the list is saved once after the loop.
    /// </summary>
    public void DeleteFiles(string relativeDlcPath, Func<string, bool> filter)
    {
        AssetBundleList localList = getLocalList(relativeDlcPath);

        foreach (AssetBundleInfo bundleInfo in localList.AssetBundles)
        {
            if (filter(bundleInfo.Id) && isValidBundleId(bundleInfo.Id))
            {
                bundleInfo.LastLocalUpdate = null;
                File.Delete(relativeDlcPath + bundleInfo.Id);
            }
        }

        saveLocalListFile(localList, dlcListFileName, relativeDlcPath);
    }

    /// <summary>
    /// Keeps ids that are joined to relativeDlcPath below that folder: "a/b" passes, while "", a
    /// rooted path, "a/../b" or "..\\x" fail.
    /// </summary>
    private static bool isValidBundleId(string id)
    {
        if (string.IsNullOrEmpty(id) || System.IO.Path.IsPathRooted(id))
        {
            return false;
        }

        foreach (string segment in id.Split('/', '\\'))
        {
            if (segment == "..")
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift unvisited entries; waiting and running downloads
    /// are kept.
    /// </summary>
    private void clearFinishedDownloads()
    {
        for (int i = downloadList.Count - 1; i >= 0; i--)
        {
            if (downloadList[i].isDisposed || downloadList[i].tryDispose())
            {
                downloadList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Returns true when no live entry exists or the existing one was finished or failed and is now
    /// disposed; a waiting entry has no request and returns false.
    /// </summary>
    private bool tryDisposeAndRemove(string id)
    {
        Download download;

        if (tryGetDownload(id, out download))
        {
            if (download.tryDispose())
            {
                downloadList.Remove(download);
                return true;
            }
            return false;
        }
        return true;
    }

    private bool tryGetDownload(string id, out Download download)
    {
        for (int i = 0; i < downloadList.Count; i++)
        {
            if (downloadList[i].Id == id && !downloadList[i].isDisposed)
            {
                download = downloadList[i];
                return true;
            }
        }

        download = null;
        return false;
    }

    private bool isDownloadListFull()
    {
        return numActiveDownloads >= maxParallelDownloads;
    }

    /// <summary>
    /// Polls every 0.1 seconds and starts waiting entries while under the limit. Starting a
    /// download runs synchronously up to its first yield, where downloadFile calls SetWWW and
    /// raises numActiveDownloads, so that entry stops counting as waiting and the limit applies
    /// within the same pass.
    /// </summary>
    private IEnumerator downloadListWorkerCoroutine()
    {
        if (isCheckingDownloads)
        {
            yield break;
        }

        isCheckingDownloads = true;
        CancelInvoke("clearFinishedDownloads");

        while (!HasFinishedAllDownloads())
        {
            for (int i = 0; i < downloadList.Count; i++)
            {
                if (isDownloadListFull())
                {
                    break;
                }

                if (downloadList[i].isWaiting)
                {
                    StartCoroutine(downloadList[i].GetCoroutine());
                }
            }

            // Wait before another try
            yield return new WaitForSeconds(0.1f);
        }

        // Finished entries stay readable, for example by GetAssetBundle, for four seconds before
        // cleanup disposes and removes them.
        Invoke("clearFinishedDownloads", 4f);
        isCheckingDownloads = false;
    }

    /// <summary>
    /// A missing file gives an empty list with no LastUpdate set, so any remote list with a
    /// timestamp counts as newer.
    /// </summary>
    private AssetBundleList getLocalList(string relativeDlcPath)
    {
        if (dlcListLocalCache == null)
        {
            if (File.Exists(relativeDlcPath + dlcListFileName))
            {
                string json = File.ReadText(relativeDlcPath + dlcListFileName);
                dlcListLocalCache = customDeserializeList(json);
            }
            else  
            {
                // Initialize a new list if no local list already exists
                dlcListLocalCache = new AssetBundleList()
                {
                    AssetBundles = new List<AssetBundleInfo>()
                };
            }
        }

        return dlcListLocalCache;
    }

    /// <summary>
    /// The list-level LastUpdate must be present, while each bundle's timestamps may be null and
    /// then stay unset.
    /// </summary>
    private AssetBundleList customDeserializeList(string json)
    {
        AssetBundleListRaw listRaw = JsonConvert.DeserializeObject<AssetBundleListRaw>(json);

        AssetBundleList list = new AssetBundleList();
        list.LastUpdate = dateTimeFromString(listRaw.LastUpdate);
        list.AssetBundles = new List<AssetBundleInfo>();

        foreach (AssetBundleInfoRaw bundleInfoRaw in listRaw.AssetBundles)
        {
            AssetBundleInfo bundleInfo = new AssetBundleInfo();
            bundleInfo.Id = bundleInfoRaw.Id;

            if (bundleInfoRaw.LastUpdate != null)
            {
                bundleInfo.LastUpdate = dateTimeFromString(bundleInfoRaw.LastUpdate);
            }

            if (bundleInfoRaw.LastLocalUpdate != null)
            {
                bundleInfo.LastLocalUpdate = dateTimeFromString(bundleInfoRaw.LastLocalUpdate);
            }

            list.AssetBundles.Add(bundleInfo);
        }

        return list;
    }

    /// <summary>
    /// Expects a plain "date T time" form with whole seconds; fractional seconds or a zone suffix
    /// on the seconds part make int.Parse throw, and the result has no DateTimeKind.
    /// </summary>
    private DateTime dateTimeFromString(string str)
    {
        string[] parts = str.Split('T');

        string[] date = parts[0].Split('-');

        int year = int.Parse(date[0]);
        int month = int.Parse(date[1]);
        int day = int.Parse(date[2]);

        string[] time = parts[1].Split(':');

        int hour = int.Parse(time[0]);
        int minute = int.Parse(time[1]);
        int second = int.Parse(time[2]);

        return new DateTime(year, month, day, hour, minute, second);
    }

    /// <summary>
    /// IsoDateTimeConverter writes whole-second values without a fraction or zone suffix, which is
    /// the form dateTimeFromString reads back.
    /// </summary>
    private void saveLocalListFile(AssetBundleList abl, string dlcListFileName, string relativeDlcPath)
    {
        Directory.Create(relativeDlcPath);
        IsoDateTimeConverter dateTimeConverter = new IsoDateTimeConverter();
        File.WriteText(relativeDlcPath + dlcListFileName, JsonConvert.SerializeObject(abl, Formatting.Indented, dateTimeConverter));
    }

    /// <summary>
    /// Rebuilds the list from the remote entries, carrying over LastLocalUpdate by id; bundles
    /// missing from the remote list drop out of the list, but their files stay on disk.
    /// </summary>
    private void updateLocalList(AssetBundleList localList, AssetBundleList remoteList, string dlcListFileName, string relativeDlcPath)
    {
        List<AssetBundleInfo> newAssetBundles = new List<AssetBundleInfo>();

        // Map new local asset bundle infos
        foreach (AssetBundleInfo bundleInfo in remoteList.AssetBundles)
        {
            var localBundleInfo = localList.AssetBundles?.Find(x => x.Id == bundleInfo.Id);

            AssetBundleInfo newLocalAssetBundleInfo = new AssetBundleInfo
            {
                Id = bundleInfo.Id,
                LastLocalUpdate = localBundleInfo?.LastLocalUpdate,
                LastUpdate = bundleInfo.LastUpdate
            };

            newAssetBundles.Add(newLocalAssetBundleInfo);
        }

        localList.AssetBundles = newAssetBundles;

        // Update last update timestamp
        localList.LastUpdate = remoteList.LastUpdate;

        saveLocalListFile(localList, dlcListFileName, relativeDlcPath);
    }

    /// <summary>
    /// Normalises the query: "a=1" becomes "?a=1", and null or empty becomes "". The url is joined
    /// directly to filePath, so it has to end with a separator.
    /// </summary>
    private IEnumerator downloadFile(string filePath, string url, string parameters, Action<ExtendedWWW> onFinished)
    {
        // Format string to be ?key1=value1&key2=value2
        if (!string.IsNullOrEmpty(parameters))
        {
            if (!parameters.StartsWith("?"))
            {
                parameters = "?" + parameters;
            }
        }
        else
        {
            parameters = "";
        }

        string requestUrl = url + filePath + parameters;

        ExtendedWWW www = new ExtendedWWW(requestUrl);
        Download download;

        // Attaching the request is what turns the entry from waiting to active and lets progress,
        // isDone and Cancel reach it.
        if (tryGetDownload(filePath, out download))
        {
            download.SetWWW(www);
        }
        else
        {
            Debug.LogError("Could not find " + filePath + " in the download list");
        }

        numActiveDownloads++;

        yield return StartCoroutine(www.WaitForDownload());

        numActiveDownloads--;

        // Called on errors and timeouts too; each caller checks error itself.
        onFinished(www);
    }

    private IEnumerator downloadAndSaveFile(string filePath, string relativePath, string url, string parameters, Action<ExtendedWWW> onFinished)
    {
        ExtendedWWW www = null;
        yield return StartCoroutine(downloadFile(filePath, url, parameters, res => { www = res; }));

        // A cancelled request ends here, so neither a file nor the list is updated.
        if (www is null || www.isDisposed)
        {
            yield break;
        }

        if (string.IsNullOrEmpty(www.error))
        {
            // Save the file
            int splitIndex = filePath.LastIndexOf('/') + 1;
            string fileName = filePath.Substring(splitIndex);
            string path = relativePath + filePath.Substring(0, splitIndex);

            if (!Directory.Exists(path))
            {
                Directory.Create(path);
            }

            File.WriteBytes(path + fileName, www.bytes);
        }

        onFinished(www);
    }

    /// <summary>
    /// On success the bundle is marked current by copying LastUpdate into LastLocalUpdate and
    /// saving the list; cancelled requests and ids no longer in the list are ignored.
    /// </summary>
    private Action<ExtendedWWW> generateOnFinishedCallback(string id, string dlcListFileName, string relativeDlcPath)
    {
        return res =>
        {
            AssetBundleList localList = getLocalList(relativeDlcPath);
            AssetBundleInfo localBundleInfo = localList.AssetBundles.Find(x => x.Id == id);

            if (res.isDisposed || localBundleInfo == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(res.error))
            {    
                localBundleInfo.LastLocalUpdate = localBundleInfo.LastUpdate;
                saveLocalListFile(localList, dlcListFileName, relativeDlcPath);
            }
            else
            {
                Debug.LogError("Error downloading " + localBundleInfo.Id  + " | URL: " + res.url + " | Error: " + res.error);
            }
        };
    }

    class AssetBundleList
    {
        public DateTime LastUpdate;
        public List<AssetBundleInfo> AssetBundles;
    }

    class AssetBundleInfo
    {
        public string Id;
        public DateTime? LastUpdate;
        public DateTime? LastLocalUpdate;
    }
    
    /// <summary>
    /// Mirrors the JSON with timestamps kept as strings so customDeserializeList can parse them
    /// with dateTimeFromString.
    /// </summary>
    class AssetBundleListRaw
    {
        public string LastUpdate;
        public List<AssetBundleInfoRaw> AssetBundles;
    }

    class AssetBundleInfoRaw
    {
        public string Id;
        public string LastUpdate;
        public string LastLocalUpdate;
    }
}
