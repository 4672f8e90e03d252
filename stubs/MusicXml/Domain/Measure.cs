// Stand-in for MusicXml.NET's measure objects (the game's fork): measures, their attributes, direction, barlines and harmonies.
using System.Collections.Generic;
using System.Text;

namespace MusicXml.Domain
{
    public class MeasureBase
    {
        public List<object> MeasureElements { get; set; } = new List<object>();
        public MeasureAttributes Attributes { get; set; }
        public MeasureDirection Direction { get; set; }
        public List<Barline> Barlines { get; set; }
    }

    public class MeasurePartWise : MeasureBase
    {
        public int Number { get; set; }
    }

    public class MeasureAttributes
    {
        public int Divisions { get; set; }
        public Clef Clef { get; set; }
        public Key Key { get; set; }
        public Time Time { get; set; }
        public MeasureStyle Style { get; set; }
    }

    public class MeasureStyle
    {
        public int MultipleRest { get; set; }
    }

    public class Clef
    {
        public string Sign { get; set; }
        public int Line { get; set; }
        public int OctaveChange { get; set; }
    }

    public class Key
    {
        public int Fifths { get; set; }
        public string Mode { get; set; }
    }

    public class Time
    {
        public int Beats { get; set; }
        public int BeatType { get; set; }
        public string Symbol { get; set; }
    }

    public class MeasureDirection
    {
        public MeasureDirectionType DirectionType { get; set; }
    }

    public class MeasureDirectionType
    {
        public Metronome Metronome { get; set; }
    }

    public class Metronome
    {
        public string BeatUnit { get; set; }
        public float PerMinute { get; set; }
    }

    public class Barline
    {
        public Repeat Repeat { get; set; }
        public BarlineEnding Ending { get; set; }
    }

    public class Repeat
    {
        public string Direction { get; set; }
    }

    public class BarlineEnding
    {
        public int Number { get; set; }
        public string Type { get; set; }
    }

    public class Harmony
    {
        public string RootStep { get; set; }
        public int RootAlter { get; set; }
        public string Kind { get; set; }
        public string KindText { get; set; }
        public string BassStep { get; set; }
        public int BassAlter { get; set; }

        public override string ToString()
        {
            var label = new StringBuilder();
            label.Append(RootStep).Append(Accidental(RootAlter));
            label.Append(KindText ?? KindSuffix(Kind));
            if (BassStep != null)
            {
                label.Append('/').Append(BassStep).Append(Accidental(BassAlter));
            }
            return label.ToString();
        }

        private static string Accidental(int alter)
        {
            return alter > 0 ? new string('#', alter) : new string('b', -alter);
        }

        private static string KindSuffix(string kind)
        {
            switch (kind)
            {
                case "minor": return "m";
                case "augmented": return "aug";
                case "diminished": return "dim";
                case "dominant": return "7";
                case "major-seventh": return "maj7";
                case "minor-seventh": return "m7";
                case "diminished-seventh": return "dim7";
                case "half-diminished": return "m7b5";
                case "major-sixth": return "6";
                case "minor-sixth": return "m6";
                case "suspended-second": return "sus2";
                case "suspended-fourth": return "sus4";
                case "power": return "5";
                default: return "";
            }
        }
    }
}
