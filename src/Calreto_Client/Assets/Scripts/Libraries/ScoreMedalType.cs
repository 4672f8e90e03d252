/*
 * Medal tier for a score: Default, then Bronze, Silver, Gold.
 */
using UnityEngine;
using UnityEngine.Events;

public enum ScoreMedalType
{
    Default,
    Bronze,
    Silver,
    Gold
}
