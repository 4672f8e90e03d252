// Stand-in for MusicXml.NET's note objects (the game's fork): notes and rests with pitch, beams, ties, tuplets and lyrics.
using System.Collections.Generic;

namespace MusicXml.Domain
{
    public class Note
    {
        public bool IsRest { get; set; }
        public bool IsChordTone { get; set; }
        public string Type { get; set; }
        public int Duration { get; set; }
        public int NDots { get; set; }
        public int Voice { get; set; }
        public int Staff { get; set; }
        public string Stem { get; set; }
        public string Accidental { get; set; }
        public Pitch Pitch { get; set; }
        public List<Beam> Beams { get; set; }
        public List<Tie> Ties { get; set; }
        public TimeModification TimeModification { get; set; }
        public Notations Notations { get; set; }
    }

    public class Pitch
    {
        public string Step { get; set; }
        public int Alter { get; set; }
        public int Octave { get; set; }
    }

    public class Beam
    {
        public int Number { get; set; }
        public string Type { get; set; }
    }

    public class Tie
    {
        public string Type { get; set; }
    }

    public class TimeModification
    {
        public int ActualNotes { get; set; }
        public int NormalNotes { get; set; }
        public string NormalType { get; set; }
    }

    public class Notations
    {
        public Tie Tied { get; set; }
        public Tuplet Tuplet { get; set; }
    }

    public class Tuplet
    {
        public string Type { get; set; }
        public bool HasBracket { get; set; }
        public string Placement { get; set; }
    }

    public class Lyric
    {
        public string Syllabic { get; set; }
        public string Text { get; set; }
    }
}
