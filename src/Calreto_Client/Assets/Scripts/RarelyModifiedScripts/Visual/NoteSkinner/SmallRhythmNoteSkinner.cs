/*
 * Rhythm note skinner with size set to Small.
 */
using UnityEngine;

public class SmallRhythmNoteSkinner : DefaultRhythmNoteSkinner
{
    public SmallRhythmNoteSkinner() {
        size = "Small";
    }
}
