/*
 * Melody skinner: the head comes from the caller's name, using the long sprite for lengths above
 * Quarter (Half and longer). It then sets the stem and flag.
 */
using UnityEngine;

public abstract class DefaultMelodyNoteSkinner : NoteSkinner
{
    public override void LoadNote(Renderer body, Renderer tail, Renderer tailTop, BeatLengthType beatLength, string name = null)
    {
        string append;
        if (beatLength > BeatLengthType.Quarter)
        {
            append = " Long";
        }
        else
        {
            append = "";
        }
        loadBody(body as SpriteRenderer, size, name, append);
        setTail(tail, tailTop, beatLength);
    }
}
