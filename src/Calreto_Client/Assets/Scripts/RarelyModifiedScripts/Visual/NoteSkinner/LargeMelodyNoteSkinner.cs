/*
 * Melody note skinner with size set to Large.
 */
using UnityEngine;

public class LargeMelodyNoteSkinner : DefaultMelodyNoteSkinner
{
    public LargeMelodyNoteSkinner() {
        size = "Large";
    }
}
