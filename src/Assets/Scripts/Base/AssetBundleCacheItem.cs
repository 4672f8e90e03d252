/*
 * Pairs a loaded asset bundle with a numeric last-used stamp.
 */
using UnityEngine;

public class AssetBundleCacheItem
{
    public AssetBundle assetBundle;
    public long lastUsed;
}
