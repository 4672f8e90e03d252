/*
 * Purchase and download status of a content pack, from unbought to available.
 */
using UnityEngine;
using UnityEngine.Events;
public enum PackState
{
    NotPurchased,
    NotDownloaded,
    Downloading,
    Available
}
