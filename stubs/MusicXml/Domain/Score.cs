// Stand-in for MusicXml.NET's score objects (the game's fork): a score-partwise score, its parts and its work title.
using System.Collections.Generic;

namespace MusicXml.Domain
{
    public class ScorePartWise
    {
        public Work Work { get; set; } = new Work();
        public List<Part> Parts { get; set; } = new List<Part>();
    }

    public class Work
    {
        public string WorkTitle { get; set; }
    }

    public class Part
    {
        public List<MeasurePartWise> Measures { get; set; } = new List<MeasurePartWise>();
    }
}
