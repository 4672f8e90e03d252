/*
 * Turns a MusicXML part-wise score into a Song: a tempo plus a list of notes timed in seconds and
 * mapped to flute indices. ConvertScoreXmlToSong first calls Initialize to reset the shared
 * timing, repeat, tie and other state. It then walks the first part's measures, where
 * ProcessMeasureProperties updates divisions, time signature and tempo, and ProcessRepeats may
 * send the walk back to a repeat start or past an ending. ProcessNotes or ProcessEmptyMeasure then
 * advance the running time. Tied notes are gathered in tieData and emitted as one note, and every
 * emitted length is shortened by GetUpdatedNoteDuration.
 */
using System;
using JetBrains.Annotations;
using MusicXml.Domain;
using UnityEngine;
using Time = MusicXml.Domain.Time;

public struct MusicXMLToSongConverter
{
    private TimeData timeData;
    private RepeatData repeatData;
    private TieData tieData;
    private OtherData otherData;

    private Song song;
    private ScorePartWise score;

    private const string IndieAlbertName = "Indie Albert";
    
    public Song ConvertScoreXmlToSong(ScorePartWise score)
    {
        Initialize(score);

        var measures = score.Parts[0].Measures;
        for (var measureIndex = 0; measureIndex < measures.Count; measureIndex++)
        {
            var currentMeasure = measures[measureIndex];
            ProcessMeasureProperties(currentMeasure);
            // nextMeasureIndex is measureIndex + 1 unless a repeat or ending sends the walk
            // elsewhere. skipThisMeasure is set only for a measure with an ending met during the
            // replay.
            ProcessRepeats(currentMeasure, measureIndex,
                out var nextMeasureIndex, out var skipThisMeasure);

            if (!skipThisMeasure)
            {
                // A multi-measure rest counts this measure and the ones after it. For example, a
                // value of 3 makes this measure and the next two each advance time by one full
                // measure, as the count goes 3, 2, 1 down to 0.
                var newMultipleRestCount = currentMeasure.Attributes?.Style?.MultipleRest ?? 0;
                if (newMultipleRestCount != 0)
                    otherData.MultipleRestCount = newMultipleRestCount;

                if (otherData.MultipleRestCount > 0 || currentMeasure.MeasureElements == null ||
                    currentMeasure.MeasureElements.Count == 0)
                {
                    ProcessEmptyMeasure();

                    if (otherData.MultipleRestCount > 0)
                        otherData.MultipleRestCount -= 1;
                }
                else
                {
                    ProcessNotes(currentMeasure, measureIndex);
                }
            }
            
            // After a jump, measures 0 through the target are read again, so divisions, time
            // signature and tempo are those in effect at the target and not at the measure just
            // left. For example, jumping back from measure 4 to a repeat start at 2 rereads
            // measures 0, 1 and 2.
            if (nextMeasureIndex != measureIndex + 1)
            {
                // Pre-process all measures being skipped
                for (var i = 0; i <= nextMeasureIndex && i < measures.Count; i++)
                    ProcessMeasureProperties(measures[i]);
            }
            
            // The loop's increment turns this into nextMeasureIndex, so this assignment is what
            // makes a jump take effect.
            measureIndex = nextMeasureIndex - 1;
        }

        return song;
    }

    private void Initialize(ScorePartWise score)
    {
        this.score = score;
        timeData = default;
        timeData.Bpm = 120f; // quarters a minute until a metronome mark sets it
        repeatData = default;
        tieData = default;
        otherData = default;
        song = new Song();

        // OctaveFix adds one octave to every pitch unless the first measure's clef declares an
        // octave change.
        var octaveChange = this.score.Parts[0].Measures[0].Attributes?.Clef?.OctaveChange ?? 0;
        this.otherData.OctaveFix = octaveChange == 0 ? 1 : 0;
    }
    
    /// <summary>
    /// Only a single replay per repeat is handled. A backward barline jumps to the last forward
    /// barline seen since the previous repeat ended, or to measure 0. On the replay, a measure
    /// carrying any ending jumps to just past the repeat end. For example, with a forward barline
    /// at 1, a backward barline and first ending at 3, and a second ending at 4, the walk goes
    /// 0,1,2,3,1,2,4. The repeat clears once the index passes RepeatEndIndex, and that reset runs
    /// before the ending check.
    /// </summary>
    private void ProcessRepeats(
        MeasurePartWise measure, int measureIndex,
        out int nextMeasureIndex, out bool skipThisMeasure)
    {
        nextMeasureIndex = measureIndex + 1;
        skipThisMeasure = false;
        
        // Detect end of repeat
        if (repeatData.IsRepeating && measureIndex > repeatData.RepeatEndIndex)
        {
            repeatData.IsRepeating = false;
            repeatData.RepeatStartIndex = 0;
            repeatData.RepeatEndIndex = 0;
        }

        // Track repeat pass
        if (!repeatData.IsRepeating && HasRepeatStart(measure))
        {
            repeatData.RepeatStartIndex = measureIndex;
        }

        if (repeatData.IsRepeating && HasRepeatEndingNumber(measure))
        {
            // If this is 1st ending, but we are on our 2nd cycle -> set nextMeasureIndex to jump to 2nd ending
            nextMeasureIndex = repeatData.RepeatEndIndex + 1;
            skipThisMeasure = true;
            return;
        }
            
        if (!repeatData.IsRepeating && HasRepeatEnd(measure))
        {
            repeatData.IsRepeating = true;
            repeatData.RepeatEndIndex = measureIndex;
            nextMeasureIndex = repeatData.RepeatStartIndex;
        }
    }

    private void ProcessMeasureProperties(MeasurePartWise measure)
    {
        // Zero or missing values keep the previous settings. A metronome mark replaces the tempo,
        // which also recomputes QuarterNoteDuration.
        var newDivisions = measure.Attributes?.Divisions ?? 0;
        if (newDivisions != 0)
            timeData.DivisionsPerQuarterNote = newDivisions;

        if (measure.Attributes?.Time is {} time)
            timeData.TimeSignature = time;

        if (measure.Direction?.DirectionType?.Metronome is { } metronome)
            timeData.Bpm = CalculateBpm(metronome);
        
        // The song-level values are taken once, from the first measure processed, so later tempo
        // changes move note times but not these values. For example, at 120 bpm a quarter lasts
        // 0.5 s and minDurationWithTail is 0.5 / 2.5 = 0.2 s.
        if (song.bpm == 0f)
        {
            song.bpm = timeData.Bpm;
            song.minDurationWithTail = timeData.QuarterNoteDuration / 2.5f;
            song.ticksPerQuarterNote = timeData.DivisionsPerQuarterNote;
        }
    }
    
    private void ProcessEmptyMeasure()
    {
        var timeSignature = timeData.TimeSignature;
        // The length in quarters is Beats * 4 / BeatType, so 6/8 gives 24 / 8 = 3 quarters, which
        // is 1.5 s at 120 bpm.
        var measureLength =
            1f * (timeSignature.Beats * 4) / timeSignature.BeatType * timeData.QuarterNoteDuration;

        timeData.CurrentTime += measureLength;
    }
    
    private void ProcessNotes(MeasurePartWise measure, int measureIndex)
    {
        // Parse notes
        var currentTimeOriginal = timeData.CurrentTime;
        // Elements other than Note are skipped without advancing time. Rests and notes without a
        // pitch advance time but emit nothing.
        for (var noteIndex = 0; noteIndex < measure.MeasureElements.Count; noteIndex++)
        {
            var note = measure.MeasureElements[noteIndex] as Note;
            if (note == null)
                continue;

            var noteDuration = CalculateNoteDuration(note) * timeData.QuarterNoteDuration;

            if (!note.IsRest && note.Pitch != null)
            {
                // A note in the middle of a chain, marked both stop and start, matches this first
                // branch and only lengthens the tie. An untied note that arrives while a tie is
                // pending goes through AddToTie: with the same pitch it is merged, otherwise the
                // tie is emitted and this note is emitted alone at its own start.
                if (IsStartOfTie(note))
                {
                    AddToTie(note.Pitch, noteDuration);
                }
                else if (IsEndOfTie(note))
                {
                    AddToTie(note.Pitch, noteDuration);
                    FinishTie();
                }
                else if (tieData.Pitch != null) // Note is not tied, finish in progress tie
                {
                    AddToTie(note.Pitch, noteDuration);
                    FinishTie();
                }
                else
                {
                    CreateAndAddSongNote(note.Pitch, noteDuration, timeData.CurrentTime);
                }
            }

            // Time advances only after the note is handled, so AddToTie and CreateAndAddSongNote
            // read this note's start from CurrentTime.
            timeData.CurrentTime += noteDuration;
        }

        CompareNoteAndMeasureDurations(measure, currentTimeOriginal);
    }

    /// <summary>
    /// The Conditional attributes remove calls, arguments included, from builds that define neither
    /// symbol. The check only logs when a measure's notes do not add up to its time signature.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    private void CompareNoteAndMeasureDurations(MeasurePartWise measure, float currentTimeOriginal)
    {
        var timeSignature = timeData.TimeSignature;
        var measureLength = 1f * (timeSignature.Beats * 4) / timeSignature.BeatType * timeData.QuarterNoteDuration;

        var notesLength = timeData.CurrentTime - currentTimeOriginal;
        if (!FloatExtensions.Approximately(measureLength, notesLength, 0.001f))
        {
            Debug.Log(
                $"{score.Work.WorkTitle} -> Measure {measure.Number - 1} duration: {measureLength} vs Notes Duration: {notesLength}");
        }
    }

    /// <summary>
    /// Starts a tie at the current time, extends it when the pitch matches, or emits the pending
    /// tie and recurses once to start a new one. For example, two tied 0.5 s quarters of the same
    /// pitch become one 1 s note before shortening.
    /// </summary>
    private void AddToTie(Pitch pitch, float noteDuration)
    {
        if (tieData.Pitch == null)
        {
            tieData.Pitch = pitch;
            tieData.TieDuration = noteDuration;
            tieData.TieStartTime = timeData.CurrentTime;
            return;
        }

        
        if (EqualPitches(tieData.Pitch, pitch))
        {
            tieData.TieDuration += noteDuration;
            return;
        }

        FinishTie();
        AddToTie(pitch, noteDuration);
    }

    /// <summary>
    /// Emits the pending tie at its recorded start and clears it. With nothing pending it returns,
    /// so it can be called whether or not a tie exists.
    /// </summary>
    private void FinishTie()
    {
        if (tieData.Pitch == null)
            return;

        CreateAndAddSongNote(tieData.Pitch, tieData.TieDuration, tieData.TieStartTime);
        tieData.Pitch = null;
        tieData.TieDuration = 0;
        tieData.TieStartTime = 0;
    }

    private void CreateAndAddSongNote(Pitch pitch, float noteDuration, float noteTime)
    {
        var updatedNoteDuration = GetUpdatedNoteDuration(score.Work.WorkTitle, noteDuration, timeData);
        var songNote = new SongNote
        {
            time = noteTime,
            length = updatedNoteDuration,
            fluteIndex = GetFluteIndex(pitch, otherData.OctaveFix),
            alter = pitch.Alter,
            indexInSong = song.notes.Count
        };
        song.notes.Add(songNote);
    }

    private static bool EqualPitches(Pitch a, Pitch b)
    {
        return a.Alter == b.Alter && a.Octave == b.Octave && a.Step.Equals(b.Step, StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsStartOfTie(Note note)
    {
        if (note.Ties != null)
        {
            foreach (var tie in note.Ties)
            {
                if (tie.Type.Equals("start", StringComparison.OrdinalIgnoreCase))
                    return true;
            }
        }

        return false;
    }

    private static bool IsEndOfTie(Note note)
    {
        if (note.Ties != null)
        {
            foreach (var tie in note.Ties)
            {
                if (tie.Type.Equals("stop", StringComparison.OrdinalIgnoreCase))
                    return true;
            }
        }

        return false;
    }

    private static bool HasRepeatStart(MeasureBase measure)
    {
        if (measure.Barlines != null)
        {
            foreach (var barline in measure.Barlines)
            {
                if (barline.Repeat?.Direction?.Equals("forward", StringComparison.OrdinalIgnoreCase) == true)
                    return true;
            }
        }
        return false;
    }

    private static bool HasRepeatEnd(MeasureBase measure)
    {
        if (measure.Barlines != null)
        {
            foreach (var barline in measure.Barlines)
            {
                if (barline.Repeat?.Direction?.Equals("backward", StringComparison.OrdinalIgnoreCase) == true)
                    return true;
            }
        }
        return false;
    }

    private static bool HasRepeatEndingNumber(MeasureBase measure)
    {
        if (measure.Barlines != null)
        {
            foreach (var barline in measure.Barlines)
            {
                if (barline.Ending != null)
                    return true;
            }
        }
        return false;
    }

    private static float CalculateBpm([NotNull] Metronome metronome)
    {
        // The result is in quarters per minute, so half = 60 gives 2 * 60 = 120.
        var quartersPerBeatUnit = GetLengthValueFromNoteType(metronome.BeatUnit);
        return quartersPerBeatUnit * metronome.PerMinute;
    }

    /// <summary>
    /// Returns quarters, not seconds. Dots add a half, then a quarter, and so on, so one dot gives
    /// 1.5x and two dots give 1.75x. A time modification scales by NormalNotes / ActualNotes, so a
    /// triplet eighth is 0.5 * 2 / 3 ≈ 0.333.
    /// </summary>
    private static float CalculateNoteDuration(Note note)
    {
        var noteDuration = GetLengthValueFromNoteType(note.Type);
        var dotScale = 1f;
        var dotStep = 0.5f;
        for (var dot = 0; dot < note.NDots; dot++)
        {
            dotScale += dotStep;
            dotStep *= 0.5f;
        }
        noteDuration *= dotScale;
        
        if (note.TimeModification != null)
        {
            var notesPerSequence = 1.0f * note.TimeModification.NormalNotes / note.TimeModification.ActualNotes;
            noteDuration *= notesPerSequence;
        }
        
        return noteDuration;
    }

    /// <summary>
    /// A null or unrecognized type throws and aborts the whole conversion.
    /// </summary>
    private static float GetLengthValueFromNoteType(string? type)
    {
        return type switch
        {
            "maxima" => 32,
            "long" or "longa" => 16,
            "breve" => 8,
            "whole" => 4,
            "half" => 2,
            "quarter" => 1,
            "eighth" => 0.5f,
            "16th" => 0.25f,
            "32nd" or "32th" => 0.125f,
            "64th" => 0.0625f,
            _ => throw new Exception($"GetLengthValueFromNoteType called with unknown type \"{type}\"")
        };
    }

    private static int GetFluteIndex(Pitch pitch, int octaveFix)
    {
        var fluteTone = Notes.ToneNameToTone(pitch.Step![0]);
        return Flute.PitchToFluteIndex(pitch.Octave + octaveFix, fluteTone, pitch.Alter);
    }
    
    /// <summary>
    /// Shortens a note by delta = 1.5 / 4 of a quarter. At 120 bpm that is 0.1875 s, so a 0.5 s
    /// quarter becomes 0.3125 s; quarter notes in the IndieAlbertName score lose twice that. A note
    /// no longer than delta gets one division's length instead, e.g. 0.125 s at 4 divisions per
    /// quarter and 120 bpm.
    /// </summary>
    private static float GetUpdatedNoteDuration(string songName, float noteDuration, TimeData timeData)
    {
        var delta = 1.5f * timeData.QuarterNoteDuration / 4;

        if (songName == IndieAlbertName && noteDuration == timeData.QuarterNoteDuration)
            return GetUpdatedNoteDuration(noteDuration, delta * 2, timeData);

        return GetUpdatedNoteDuration(noteDuration, delta, timeData);
    }

    private static float GetUpdatedNoteDuration(float noteDuration, float delta, TimeData timeData)
    {
        if (noteDuration > delta)
            return noteDuration - delta;

        var fastestNoteDuration = 1f / timeData.DivisionsPerQuarterNote * timeData.QuarterNoteDuration;
        return fastestNoteDuration;
    }
    
    /// <summary>
    /// The Bpm setter keeps QuarterNoteDuration at 60 / Bpm seconds. A default instance has both at
    /// zero until Bpm is assigned.
    /// </summary>
    private struct TimeData
    {
        public float CurrentTime;
        public int DivisionsPerQuarterNote;

        private float _bpm;
        public float Bpm
        {
            get
            {
                return _bpm;
            }
            set
            {
                _bpm = value;
                QuarterNoteDuration = 60f / _bpm;
            }
        }
        
        public float QuarterNoteDuration { get; private set; }

        public Time TimeSignature;
    }

    private struct OtherData
    {
        public int OctaveFix;
        public int MultipleRestCount;
    }

    private struct RepeatData
    {
        public bool IsRepeating;
        public int RepeatStartIndex;
        public int RepeatEndIndex;
    }
    
    /// <summary>
    /// Pitch is non-null exactly while a tie is pending.
    /// </summary>
    private struct TieData
    {
        public Pitch? Pitch;
        public float TieDuration;
        public float TieStartTime;
    }
}
