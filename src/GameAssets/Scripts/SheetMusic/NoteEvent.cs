/// <summary>
/// Describes the passing time of the note and the duration of that note. Duration is stored as described in
/// documentation of <see cref="BeatLength"/> class.
/// Time and length values are normalized so that 4 notes have the time of 1.0. The length 1.0 takes 4 notes.
/// This way i.e. sixteenth note will have the start time 0.25 and duration 0.25.
/// </summary>
public class NoteEvent : LastingEvent
{
    /// <summary>
    /// CalculateTies copies these into every split part.
    /// </summary>
    public int Semitone;
    public int Octave;
    
    /// <summary>
    /// Points forward to the continuation created when CalculateTies splits a note. It is null when
    /// the note is not tied.
    /// </summary>
    public NoteEvent TiedNote;

    public NoteEvent(float time, BeatLength length, int semitone, int octave, NoteEvent tiedNote = null)
        : base(time, length)
    {
        Semitone = semitone;
        Octave = octave;
        TiedNote = tiedNote;
    }
}
