/*
 * Melody note skinner with size set to Medium.
 */
using UnityEngine;

public class MediumMelodyNoteSkinner : DefaultMelodyNoteSkinner
{
    public MediumMelodyNoteSkinner() {
        size = "Medium";
    }
}
