/// <summary>
/// Download status: idle, in progress, finished, or failed.
/// </summary>
public enum DownloadState
{
    NotDownloading,
    Downloading,
    Completed,
    Failed
}
