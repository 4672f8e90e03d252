/*
 * Melody note skinner with size set to Small.
 */
using UnityEngine;

public class SmallMelodyNoteSkinner : DefaultMelodyNoteSkinner
{
    public SmallMelodyNoteSkinner() {
        size = "Small";
    }
}
