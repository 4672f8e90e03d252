/*
 * Holds inspector-editable settings shared by the figure instantiator and the beamer: parent,
 * start position, scale, toggles for note rotation, rest repositioning and beams, and the skin
 * choice. Setup must run before those objects use it, because it creates the three skinners.
 */
using UnityEngine;

[System.Serializable]
public class FiguresGeneralConfig {

    public Transform Parent;
    public Vector3 InitialPosition;
    public float Scale = 16;
    public bool DoRotateNotes = true;
    public bool RepositionRests = true;
    public bool UseBeams = true;

    public SheetSkinType SkinType = SheetSkinType.Medium;
    public bool IsColoredSheet = true;
    

    public NoteSkinner NoteSkinner;
    public RestSkinner RestSkinner;
    public BeamSkinner BeamSkinner;

    /// <summary>
    /// Each size picks its own note, rest and beam skinners, and IsColoredSheet chooses the melody
    /// note skinner over the rhythm one. A SkinType outside these three leaves the skinners
    /// unchanged.
    /// </summary>
    public void Setup()
    {
        switch (SkinType)
        {
            case SheetSkinType.Large:
                if (IsColoredSheet) { NoteSkinner = new LargeMelodyNoteSkinner(); }
                else { NoteSkinner = new LargeRhythmNoteSkinner(); }
                RestSkinner = new LargeRestSkinner();
                BeamSkinner = new LargeBeamSkinner();
                break;
            case SheetSkinType.Medium:
                if (IsColoredSheet) { NoteSkinner = new MediumMelodyNoteSkinner(); }
                else { NoteSkinner = new MediumRhythmNoteSkinner(); }
                RestSkinner = new MediumRestSkinner();
                BeamSkinner = new MediumBeamSkinner();
                break;
            case SheetSkinType.Small:
                if (IsColoredSheet) { NoteSkinner = new SmallMelodyNoteSkinner(); }
                else { NoteSkinner = new SmallRhythmNoteSkinner(); }
                RestSkinner = new SmallRestSkinner();
                BeamSkinner = new SmallBeamSkinner();
                break;
        }
    }
}
