/*
 * Rhythm note skinner with size set to Medium.
 */
using UnityEngine;

public class MediumRhythmNoteSkinner : DefaultRhythmNoteSkinner
{
    public MediumRhythmNoteSkinner() {
        size = "Medium";
    }
}
