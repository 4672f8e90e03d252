/*
 * Exposes time-update and note-movement callbacks, preset to empty delegates so invoking them
 * needs no subscriber check.
 */
using System;
using UnityEngine;

public class SongPlayer : MonoBehaviour {
    public Action<float, float> OnTimeUpdate = delegate {};
    public Action<System.Collections.Generic.List<SongNoteObject>> OnNotesMovement = delegate {};
}
