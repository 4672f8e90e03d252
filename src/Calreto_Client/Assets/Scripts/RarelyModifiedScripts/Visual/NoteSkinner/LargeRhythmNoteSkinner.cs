/*
 * Rhythm note skinner with size set to Large.
 */
using UnityEngine;

public class LargeRhythmNoteSkinner : DefaultRhythmNoteSkinner
{
    public LargeRhythmNoteSkinner() {
        size = "Large";
    }
}
