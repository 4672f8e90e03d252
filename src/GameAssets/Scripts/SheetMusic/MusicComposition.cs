/*
 * Holds tracks plus tempo and time-signature lists; Measures reads the first track, so an empty
 * Tracks list makes it throw.
 */
using System.Collections.Generic;

public class MusicComposition
{
    public List<Measure> Measures => Tracks[0].Measures;

    public List<Track> Tracks = new List<Track>();
    public List<TempoEvent> Tempos = new List<TempoEvent>();
    public List<TimeSignatureEvent> TimeSignatures = new List<TimeSignatureEvent>();
}

public class Track
{
    public int ID;
    public List<Measure> Measures = new List<Measure>();
}
