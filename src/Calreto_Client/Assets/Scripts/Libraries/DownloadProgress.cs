/// <summary>
/// Pairs a download's progress value with its current DownloadState.
/// </summary>
public struct DownloadProgress
{
    public float Progress;
    public DownloadState State;
}
