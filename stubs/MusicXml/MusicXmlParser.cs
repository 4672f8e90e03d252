// Stand-in for MusicXml.NET's MusicXmlParser (the game's fork): reads score-partwise MusicXML text into MusicXml.Domain objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using MusicXml.Domain;

namespace MusicXml
{
    public static class MusicXmlParser
    {
        private static readonly string[] NoteTypes = { "maxima", "long", "breve", "whole", "half", "quarter", "eighth", "16th", "32nd", "64th" };
        private static readonly float[] NoteTypeQuarters = { 32f, 16f, 8f, 4f, 2f, 1f, 0.5f, 0.25f, 0.125f, 0.0625f };

        public static object GetScore(string xmlText)
        {
            var root = XDocument.Parse(xmlText.TrimStart('\uFEFF')).Root;
            if (root.Name.LocalName != "score-partwise")
            {
                throw new NotSupportedException($"<{root.Name.LocalName}> scores are not supported");
            }

            var score = new ScorePartWise();
            score.Work.WorkTitle = (string)root.Element("work")?.Element("work-title");
            foreach (var partElement in root.Elements("part"))
            {
                var part = new Part();
                var divisions = 0;
                foreach (var measureElement in partElement.Elements("measure"))
                {
                    part.Measures.Add(ReadMeasure(measureElement, part.Measures.Count + 1, ref divisions));
                }
                score.Parts.Add(part);
            }
            return score;
        }

        private static MeasurePartWise ReadMeasure(XElement element, int position, ref int divisions)
        {
            var measure = new MeasurePartWise { Number = int.TryParse((string)element.Attribute("number"), out var number) ? number : position };
            string soundTempo = null;
            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "attributes":
                        measure.Attributes = ReadAttributes(child, measure.Attributes ?? new MeasureAttributes());
                        if (measure.Attributes.Divisions != 0)
                        {
                            divisions = measure.Attributes.Divisions;
                        }
                        break;
                    case "note":
                        var note = ReadNote(child, divisions);
                        if (note != null)
                        {
                            measure.MeasureElements.Add(note);
                        }
                        break;
                    case "harmony":
                        measure.MeasureElements.Add(ReadHarmony(child));
                        break;
                    case "direction":
                        measure.Direction ??= new MeasureDirection { DirectionType = new MeasureDirectionType() };
                        var metronome = child.Elements("direction-type").Elements("metronome").Select(ReadMetronome).FirstOrDefault(m => m != null);
                        measure.Direction.DirectionType.Metronome ??= metronome;
                        soundTempo ??= (string)child.Element("sound")?.Attribute("tempo");
                        break;
                    case "sound":
                        soundTempo ??= (string)child.Attribute("tempo");
                        break;
                    case "barline":
                        measure.Barlines ??= new List<Barline>();
                        measure.Barlines.Add(ReadBarline(child));
                        break;
                }
            }

            if (soundTempo != null && measure.Direction?.DirectionType.Metronome == null)
            {
                measure.Direction ??= new MeasureDirection { DirectionType = new MeasureDirectionType() };
                measure.Direction.DirectionType.Metronome = new Metronome { BeatUnit = "quarter", PerMinute = ParseFloat(soundTempo) };
            }
            return measure;
        }

        private static MeasureAttributes ReadAttributes(XElement element, MeasureAttributes attributes)
        {
            if (element.Element("divisions") is { } divisions)
            {
                attributes.Divisions = ParseInt(divisions.Value);
            }
            if (element.Element("key") is { } key)
            {
                attributes.Key = new Key { Fifths = ParseInt((string)key.Element("fifths")), Mode = (string)key.Element("mode") };
            }
            if (element.Element("time") is { } time)
            {
                attributes.Time = new Time
                {
                    Beats = ((string)time.Element("beats") ?? "").Split('+').Sum(ParseInt),
                    BeatType = ParseInt((string)time.Element("beat-type")),
                    Symbol = (string)time.Attribute("symbol")
                };
            }
            if (element.Element("clef") is { } clef)
            {
                attributes.Clef = new Clef
                {
                    Sign = (string)clef.Element("sign"),
                    Line = ParseInt((string)clef.Element("line")),
                    OctaveChange = ParseInt((string)clef.Element("clef-octave-change"))
                };
            }
            if (element.Element("measure-style")?.Element("multiple-rest") is { } multipleRest)
            {
                attributes.Style = new MeasureStyle { MultipleRest = ParseInt(multipleRest.Value) };
            }
            return attributes;
        }

        private static Note ReadNote(XElement element, int divisions)
        {
            if (element.Element("grace") != null || element.Element("cue") != null)
            {
                return null;
            }

            var note = new Note
            {
                IsRest = element.Element("rest") != null,
                IsChordTone = element.Element("chord") != null,
                Type = (string)element.Element("type"),
                Duration = ParseInt((string)element.Element("duration")),
                NDots = element.Elements("dot").Count(),
                Voice = ParseInt((string)element.Element("voice")),
                Staff = ParseInt((string)element.Element("staff")),
                Stem = (string)element.Element("stem"),
                Accidental = (string)element.Element("accidental")
            };

            if (element.Element("pitch") is { } pitch)
            {
                note.Pitch = new Pitch
                {
                    Step = (string)pitch.Element("step"),
                    Alter = (int)Math.Round(ParseFloat((string)pitch.Element("alter"))),
                    Octave = ParseInt((string)pitch.Element("octave"))
                };
            }

            var beams = element.Elements("beam").Select(b => new Beam { Number = FirstInt((string)b.Attribute("number")) ?? 1, Type = b.Value.Trim() }).ToList();
            note.Beams = beams.Count > 0 ? beams : null;
            var ties = element.Elements("tie").Select(t => new Tie { Type = (string)t.Attribute("type") }).ToList();
            note.Ties = ties.Count > 0 ? ties : null;

            if (element.Element("time-modification") is { } timeModification)
            {
                note.TimeModification = new TimeModification
                {
                    ActualNotes = ParseInt((string)timeModification.Element("actual-notes")),
                    NormalNotes = ParseInt((string)timeModification.Element("normal-notes")),
                    NormalType = (string)timeModification.Element("normal-type")
                };
            }

            if (element.Element("notations") is { } notations)
            {
                var tied = notations.Element("tied");
                var tuplet = notations.Element("tuplet");
                note.Notations = new Notations
                {
                    Tied = tied == null ? null : new Tie { Type = (string)tied.Attribute("type") },
                    Tuplet = tuplet == null ? null : new Tuplet
                    {
                        Type = (string)tuplet.Attribute("type"),
                        HasBracket = (string)tuplet.Attribute("bracket") == "yes",
                        Placement = (string)tuplet.Attribute("placement")
                    }
                };
            }

            if (note.Type == null)
            {
                SetTypeFromDuration(note, divisions);
            }
            return note;
        }

        private static void SetTypeFromDuration(Note note, int divisions)
        {
            var quarters = divisions > 0 ? (float)note.Duration / divisions : 1f;
            if (note.TimeModification is { NormalNotes: > 0 } modification)
            {
                quarters *= (float)modification.ActualNotes / modification.NormalNotes;
            }

            for (var dots = 0; dots <= 2; dots++)
            {
                var dotScale = 2f - 1f / (1 << dots);
                for (var i = 0; i < NoteTypes.Length; i++)
                {
                    if (Math.Abs(NoteTypeQuarters[i] * dotScale - quarters) < 0.0001f)
                    {
                        note.Type = NoteTypes[i];
                        note.NDots = dots;
                        return;
                    }
                }
            }

            var index = Array.FindIndex(NoteTypeQuarters, q => q <= quarters);
            note.Type = NoteTypes[index < 0 ? NoteTypes.Length - 1 : index];
        }

        private static Harmony ReadHarmony(XElement element)
        {
            var root = element.Element("root");
            var bass = element.Element("bass");
            var kind = element.Element("kind");
            return new Harmony
            {
                RootStep = (string)root?.Element("root-step"),
                RootAlter = (int)Math.Round(ParseFloat((string)root?.Element("root-alter"))),
                Kind = kind?.Value.Trim(),
                KindText = (string)kind?.Attribute("text"),
                BassStep = (string)bass?.Element("bass-step"),
                BassAlter = (int)Math.Round(ParseFloat((string)bass?.Element("bass-alter")))
            };
        }

        private static Metronome ReadMetronome(XElement element)
        {
            var beatUnit = (string)element.Element("beat-unit");
            var perMinute = (string)element.Element("per-minute");
            if (beatUnit == null || perMinute == null)
            {
                return null;
            }
            return new Metronome { BeatUnit = beatUnit.Trim(), PerMinute = ParseFloat(Regex.Match(perMinute, @"\d+(\.\d+)?").Value) };
        }

        private static Barline ReadBarline(XElement element)
        {
            var barline = new Barline();
            if (element.Element("repeat") is { } repeat)
            {
                barline.Repeat = new Repeat { Direction = (string)repeat.Attribute("direction") };
            }
            if (element.Element("ending") is { } ending)
            {
                barline.Ending = new BarlineEnding
                {
                    Number = FirstInt((string)ending.Attribute("number")) ?? 1,
                    Type = (string)ending.Attribute("type")
                };
            }
            return barline;
        }

        private static int? FirstInt(string text)
        {
            var match = Regex.Match(text ?? "", @"\d+");
            return match.Success ? int.Parse(match.Value, CultureInfo.InvariantCulture) : null;
        }

        private static int ParseInt(string text)
        {
            return (int)Math.Round(ParseFloat(text));
        }

        private static float ParseFloat(string text)
        {
            return float.TryParse(text?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0f;
        }
    }
}
