/*
 * Sheet size variant, matching the Large, Medium and Small skinners.
 */
using UnityEngine;
using UnityEngine.Events;

public enum SheetSkinType
{
    Large,
    Medium,
    Small
}
