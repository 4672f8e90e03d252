/*
 * Kinds of music event with fixed values: note, rest, time signature, tempo.
 */
using UnityEngine;
using UnityEngine.Events;

public enum MusicEventType
{
    Note         = 0,
    Rest         = 1,
    TimeSignature = 2,
    Tempo        = 3,
}
