using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Both tables are indexed by (int)BeatLengthType, so the enum order must match the row order. The
/// rows must also stay in ascending order for binaryLengthSearch.
/// </summary>
public static class BeatLengthTypeExtensions
{
    // All lengths are calculated assuming 1 is a quarter.
    private static readonly float[] lengths = new float[]
    {
        0.015625f,      // 256th note
        0.03125f,       // 128th note
        0.0625f,        // Sixty-fourth
        0.125f,         // Thirty-second
        0.14285715f,    // Sixteenth septuplet
        0.16666666666f, // Sixteenth triplet
        0.2f,           // Sixteenth quintuplet
        0.25f,          // Sixteenth
        0.2857143f,     // Eighth septuplet
        0.333333333f,   // Eighth triplet
        0.4f,           // Eighth quintuplet
        0.5f,           // Eighth
        0.5714286f,     // Quarter septuplet
        0.6666667f,     // Quarter triplet
        0.8f,           // Quarter quintuplet
        1.0f,           // Quarter
        2.0f,           // Half
        4.0f,           // Whole
        8.0f,           // Double note
        16.0f,          // Longa
        32.0f,          // Maxima
    };

    
    /// <summary>
    /// Each entry is 1.5 times the lengths entry at the same index. For example, an eighth is 0.5,
    /// so a dotted eighth is 0.75.
    /// </summary>
    private static readonly float[] dottedLengths = new float[]
    {
        0.0234375f,     // 256th note
        0.046875f,      // 128th note
        0.09375f,       // Sixty-fourth
        0.1875f,        // Thirty-second
        0.21428573f,    // Sixteenth septuplet
        0.25f,          // Sixteenth triplet
        0.3f,           // Sixteenth quintuplet
        0.375f,         // Sixteenth
        0.42857146f,    // Eighth septuplet
        0.5f,           // Eighth triplet
        0.6f,           // Eighth quintuplet
        0.75f,          // Eighth
        0.8571429f,     // Quarter septuplet
        1f,             // Quarter triplet
        1.2f,           // Quarter quintuplet
        1.5f,           // Quarter
        3.0f,           // Half
        6.0f,           // Whole
        12.0f,          // Double note
        24.0f,          // Longa
        48.0f,          // Maxima
    };

    /// <summary>
    /// Gets the name of these enums but with proper capitalization.
    /// Since you cannot add string values to enums, an extension method seems to be the best option right now.
    /// </summary>
    public static string GetName(this BeatLengthType type)
    {
        // Returns null for any value that is not listed.
        switch (type)
        {
            case BeatLengthType.TwoHundredFiftySixth:       return "TwoHundredFiftySixth";
            case BeatLengthType.HundredTwentyEighth:        return "HundredTwentyEighth";
            case BeatLengthType.SixtyFourth:                return "SixtyFourth";
            case BeatLengthType.ThirtySecond:               return "ThirtySecond";
            case BeatLengthType.SeptupletSixteenth:         return "SeptupletSixteenth";
            case BeatLengthType.TripletSixteenth:           return "TripletSixteenth";
            case BeatLengthType.QuintupletSixteenth:        return "QuintupletSixteenth";
            case BeatLengthType.Sixteenth:                  return "Sixteenth";
            case BeatLengthType.SeptupletEighth:            return "SeptupletEighth";
            case BeatLengthType.TripletEighth:              return "TripletEighth";
            case BeatLengthType.QuintupletEighth:           return "QuintupletEighth";
            case BeatLengthType.Eighth:                     return "Eighth";
            case BeatLengthType.SeptupletQuarter:           return "SeptupletQuarter";
            case BeatLengthType.TripletQuarter:             return "TripletQuarter";
            case BeatLengthType.QuintupletQuarter:          return "QuintupletQuarter";
            case BeatLengthType.Quarter:                    return "Quarter";
            case BeatLengthType.Half:                       return "Half";
            case BeatLengthType.Whole:                      return "Whole";
            case BeatLengthType.DoubleWhole:                return "DoubleWhole";
            case BeatLengthType.Longa:                      return "Longa";
            case BeatLengthType.Maxima:                     return "Maxima";
            case BeatLengthType.None:                       return "None";
            default:                                        return null;
        }
    }

    /// <summary>
    /// Maps each tuplet to the plain note it is named after and returns every other type unchanged.
    /// IsTuplet depends on this.
    /// </summary>
    public static BeatLengthType ClosestNonTupletType(this BeatLengthType type)
    {
        switch (type)
        {
            case BeatLengthType.SeptupletSixteenth:
            case BeatLengthType.TripletSixteenth:
            case BeatLengthType.QuintupletSixteenth:
                return BeatLengthType.Sixteenth;
            
            case BeatLengthType.SeptupletEighth:
            case BeatLengthType.TripletEighth:
            case BeatLengthType.QuintupletEighth:
                return BeatLengthType.Eighth;
            
            case BeatLengthType.SeptupletQuarter:
            case BeatLengthType.TripletQuarter:
            case BeatLengthType.QuintupletQuarter:
                return BeatLengthType.Quarter;
                
            default:
                return type;
        }
    }

    /// <summary>
    /// Returns 0 for every non-tuplet type.
    /// </summary>
    public static int TupletNumber(this BeatLengthType type)
    {
        switch (type)
        {
            case BeatLengthType.SeptupletSixteenth:
            case BeatLengthType.SeptupletEighth:
            case BeatLengthType.SeptupletQuarter:
                return 7;                   // 7 in the time of 4
            
            case BeatLengthType.TripletSixteenth:
            case BeatLengthType.TripletEighth:
            case BeatLengthType.TripletQuarter:
                return 3;                   // 3 in the time of 2
            
            case BeatLengthType.QuintupletSixteenth:
            case BeatLengthType.QuintupletEighth:
            case BeatLengthType.QuintupletQuarter:
                return 5;                   // 5 in the time of 4
                
            default:
                return 0;
        }
    }

    /// <summary>
    /// Note that the result of this method is invalid for septuplets and quintuplets.
    /// </summary>
    public static int ToPowerOfTwo(this BeatLengthType type)
    {
        // Returns the denominator, where Whole is 1. Every type not listed throws
        // ArgumentException, including triplets, None and types longer than a whole.
        switch (type)
        {
            case BeatLengthType.TwoHundredFiftySixth:   return 256;
            case BeatLengthType.HundredTwentyEighth:    return 128;
            case BeatLengthType.SixtyFourth:            return 64;
            case BeatLengthType.ThirtySecond:           return 32;
            case BeatLengthType.Sixteenth:              return 16;
            case BeatLengthType.Eighth:                 return 8;
            case BeatLengthType.Quarter:                return 4;
            case BeatLengthType.Half:                   return 2;
            case BeatLengthType.Whole:                  return 1;
            case BeatLengthType.SeptupletSixteenth:
            case BeatLengthType.QuintupletSixteenth:
            case BeatLengthType.SeptupletEighth:
            case BeatLengthType.QuintupletEighth:
            case BeatLengthType.SeptupletQuarter:
            case BeatLengthType.QuintupletQuarter:
            case BeatLengthType.DoubleWhole:
            case BeatLengthType.Maxima: 
            default:                                    throw new ArgumentException();
        }
    }

    
    /// <summary>
    /// Calculates the float value of lengths assuming 1 is a quarter note.
    /// For example, eighth note is 0.5, quarter is 1, half is 2 and so on...
    /// </summary>
    public static float ToFloatValue(this BeatLengthType type)
    {
        // Only the upper bound is checked; any index past the table throws.
        var index = (int) type;
        if (index < lengths.Length)
        {
            return lengths[index];
        }
        else
        {
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Calculates the float value of dotted lengths assuming 1 is a quarter note.
    /// </summary>
    public static float ToDottedFloatValue(this BeatLengthType type)
    {
        var index = (int) type;
        if (index < dottedLengths.Length)
        {
            return dottedLengths[index];
        }
        else
        {
            throw new ArgumentException();
        }
    }

    public static bool IsTuplet(this BeatLengthType type)
    {
        // True only for the nine tuplet types that ClosestNonTupletType remaps.
        return type != type.ClosestNonTupletType();
    }

    /// <summary>
    /// Never throws. Values below or above the table clamp to the shortest or longest type.
    /// </summary>
    public static BeatLengthType TypeFromFloatValue(float val)
    {
        return binaryLengthSearch(val, lengths);
    }

    public static BeatLengthType TypeFromDottedFloatValue(float val)
    {
        return binaryLengthSearch(val, dottedLengths);
    }

    /// <summary>
    /// Finds the value in the array closest to the one given. The lengths arrays are perfect for this...
    /// </summary>
    private static BeatLengthType binaryLengthSearch(float val, float[] array)
    {
        // Worked example: 0.3 in lengths narrows the range down to indices 8 (0.2857) and 9
        // (0.3333). Index 8 is nearer, so the result is the eighth septuplet.
        var lowIndex = 0;
        var highIndex = array.Length - 1;
        var midIndex = array.Length / 2;
        
        while (lowIndex < highIndex - 1)                // We have to stop at length of 1, because index + 1 might be out of range if we keep the equality
        {
            if (val > array[midIndex])
            {
                lowIndex = midIndex;
            }
            else if (val < array[midIndex])
            {
                highIndex = midIndex;
            }
            else
            {
                // An exact match returns at once. A NaN input also lands here, because both
                // comparisons are false for it.
                return (BeatLengthType) midIndex;
            }

            midIndex = (highIndex + lowIndex) / 2;
        }

        // When there are no two values left, we know that the closest value is either the midIndex or the one after it.
        // If we don't have a value that is between these two, it means that the value we look for is higher than anything
        // we have in our array. This is easily tested.
        
        int index;
        // After the loop, midIndex equals lowIndex. Only the entry before or after it can be
        // nearer.
        if (val > array[midIndex])
        {
            if (midIndex >= array.Length - 1)
            {
                index = array.Length - 1;
            }
            else if (Mathf.Abs(val - array[midIndex]) < Mathf.Abs(val - array[midIndex + 1]))
            {
                index = midIndex;
            }
            else
            {
                index = midIndex + 1;
            }
        }
        else
        {
            if (midIndex <= 0)
            {
                index = 0;
            }
            else if (Mathf.Abs(val - array[midIndex]) < Mathf.Abs(val - array[midIndex - 1]))
            {
                index = midIndex;
            }
            else
            {
                index = midIndex - 1;
            }
        }

        return (BeatLengthType) index;
    }

    /// <summary>
    /// Inverse of ToPowerOfTwo, covering only 1 through 256.
    /// </summary>
    public static BeatLengthType TypeFromPowerOfTwo(int powerOfTwo)
    {
        switch (powerOfTwo)
        {
            case 256: return BeatLengthType.TwoHundredFiftySixth;
            case 128: return BeatLengthType.HundredTwentyEighth;
            case 64:  return BeatLengthType.SixtyFourth;
            case 32:  return BeatLengthType.ThirtySecond;
            case 16:  return BeatLengthType.Sixteenth;
            case 8:   return BeatLengthType.Eighth;
            case 4:   return BeatLengthType.Quarter;
            case 2:   return BeatLengthType.Half;
            case 1:   return BeatLengthType.Whole;
            default:  throw new ArgumentException();
        }
    }
}

/// <summary>
/// In MusicXML length of notes is described as an integer. This integer is calculated by dividing the duration of
/// some note by the duration of the smallest note that can be included in the score. This means that in the score
/// the length is described as a float with limited precision this makes it quite easy to parse, but a lot of 
/// conversions are needed to display it on the sheet. This class makes some of those a little bit easier.
/// </summary>
public class BeatLength
{
    /// <summary>
    /// The value is a float. To get the int value as used in codebase, you need to divide Value by
    /// the smallest value that can be included in the score.
    /// </summary>
    public float Value;
    public BeatLengthType Type;
    public bool IsDotted;
    
    /// <summary>
    /// The closest plain type and the closest dotted type are compared, and the better fit is kept.
    /// For example, 0.75 is nearest to a quarter quintuplet (0.8, off by 0.05) but matches a dotted
    /// eighth exactly, so it becomes a dotted eighth. Value keeps the raw length either way.
    /// </summary>
    public BeatLength(float length)
    {
        Value = length;

        // When only value is provided we have to try to deduce the type and dotted-ness.
        var typeFromRegularLength = BeatLengthTypeExtensions.TypeFromFloatValue(length);
        var typeFromDottedLength = BeatLengthTypeExtensions.TypeFromDottedFloatValue(length);
        
        var regularValue = typeFromRegularLength.ToFloatValue();
        var dottedValue = typeFromDottedLength.ToFloatValue() * 1.5f;

        var regularDiff = Mathf.Abs(length - regularValue);
        var dottedDiff = Mathf.Abs(length - dottedValue);

        // Selecting the one that gives us the smallest difference to the given value
        if (regularDiff < dottedDiff)
        {
            Type = typeFromRegularLength;
            IsDotted = false;
        }
        else
        {
            Type = typeFromDottedLength;
            IsDotted = true;
        }
    }

    public BeatLength(BeatLengthType type, bool isDotted = false)
    {
        Value = isDotted ? type.ToFloatValue() * 1.5f : type.ToFloatValue();
        Type = type;
        IsDotted = isDotted;
    }

    /// <summary>
    /// For example, 4 gives a Quarter with Value 1, or 1.5 when dotted.
    /// </summary>
    private BeatLength(int powerOfTwo, bool isDotted = false)
    {
        Type = BeatLengthTypeExtensions.TypeFromPowerOfTwo(powerOfTwo);
        Value = isDotted ? Type.ToFloatValue() * 1.5f : Type.ToFloatValue();
        IsDotted = isDotted;
    }

    /// <summary>
    /// Creates a new instance of the class from the length value of <b>smallest possible note</b>
    /// (see documentation for class's Length field)
    /// </summary>
    public static BeatLength CreateFromPowerOfTwo(int powerOfTwo, bool isDotted = false)
    {
        return new BeatLength(powerOfTwo, isDotted);
    }

    /// <summary>
    /// Non-zero when Value does not match its type exactly. For example, 0.3 is typed as an eighth
    /// septuplet, which gives 0.3 - 0.2857 = 0.0143. CalculateTies splits any note with such a gap.
    /// </summary>
    public float DiffToValueOfType()
    {
        var typeValue = Type.ToFloatValue();
        if (IsDotted)
        {
            typeValue *= 1.5f;
        }

        return Value - typeValue;
    }

    public override string ToString()
    {
        return Type + " (duration: " + Value + ")";
    }
}

/// <summary>
/// Represents an otherwise uninterrupted section of <see cref="LastingEvent"/> that do not span
/// over multiple measures. If a long event spans from one measure to another, it is
/// divided into multiple (tied) events, each belonging to exactly one measure.
/// Measures are separated by a measure bar.
/// </summary>
public class Measure
{
    /// <summary>
    /// A time signature that starts up to a sixty-fourth (0.0625) after a measure ends still
    /// applies to the next measure. This absorbs float drift.
    /// </summary>
    private const float EndTimeAllowance = 0.0625f;
    /// <summary>
    /// Gaps no longer than this are left without rests.
    /// </summary>
    private const float MinRestLength = 0.0625f;
    
    public float Time { get; private set; }
    
    /// <summary>
    /// Is exclusive.
    /// </summary>
    public float EndTime { get; private set; }
    
    public List<LastingEvent> LastingEvents { get; private set; }
    public TimeSignatureEvent TimeSignature { get; private set; }
    public List<TempoEvent> Tempos { get; private set; }

    /// <summary>
    /// Tempos stays null until fillWithTempos adds one, so readers must check for null. For
    /// example, 3/4 starting at 8 gives EndTime 11.
    /// </summary>
    public Measure(float time, TimeSignatureEvent ts)
    {
        Time = time;
        EndTime = time + ts.Length();
        TimeSignature = ts;
        Tempos = null;
        LastingEvents = new List<LastingEvent>();
    }

    /// <summary>
    /// Generates the <see cref="Measure"/> from the list of lasting events and time signatures.
    /// </summary>
    public static List<Measure> GenerateMeasuresFrom(
        List<LastingEvent> lastingEvents,
        List<TimeSignatureEvent> timeSignatures,
        List<TempoEvent> tempos)
    {
        // Expects lastingEvents, timeSignatures and tempos to be sorted by Time, and
        // timeSignatures to be non-empty. restTime marks where the next rest would start. With no
        // events, the result is one measure filled with rests.
        var restTime = 0f;
        var tsIndex = 0;
        var tempoIndex = 0;
        
        // Creating first Measure manually
        var measureList = new List<Measure>();
        var measure = new Measure(0, timeSignatures[tsIndex]);
        measureList.Add(measure);
        fillWithTempos(measure, tempos, ref tempoIndex);
        
        // Generating the rest of the measures, including additional rests where needed
        for (var i = 0; i < lastingEvents.Count;)
        {
            var time = lastingEvents[i].Time;
            // Closes every measure that ends at or before the next event, filling its unused tail
            // with rests. A later measure starts at the previous EndTime, which is where restTime
            // then stands.
            while (time >= measure.EndTime)
            {
                if (time >= restTime)
                {
                    restTime = divideTimeIntoRests(restTime, time, measure);
                }

                measure = createNewMeasure(measureList, measure, timeSignatures, ref tsIndex);
                fillWithTempos(measure, tempos, ref tempoIndex);
            }

            if (time >= restTime)
            {
                divideTimeIntoRests(restTime, time, measure);
            }

            // Events whose Time is exactly equal are treated as one chord. restTime becomes the
            // latest end among them.
            restTime = 0f;
            for (; i < lastingEvents.Count && lastingEvents[i].Time == time; i++)
            {
                measure.addLastingEvent(lastingEvents[i]);
            
                var endTime = lastingEvents[i].Length.Value + time;
                if (restTime < endTime)
                {
                    restTime = endTime;
                }
            }
        }

        // If the final event runs past the last measure, measures are appended until restTime
        // fits. Using > means an end exactly on the bar line adds no measure.
        while (restTime > measure.EndTime)
        {
            measure = createNewMeasure(measureList, measure, timeSignatures, ref tsIndex);
            fillWithTempos(measure, tempos, ref tempoIndex);
        }

        while (measure.EndTime - MinRestLength > restTime)
        {
            if (measure.EndTime > restTime)
            {
                restTime = divideTimeIntoRests(restTime, measure.EndTime, measure);
            }
        }
        return measureList;
    }
    
    /// <summary>
    /// Changes the given measures in place and returns the same list. A note crossing the bar line
    /// is cut at EndTime, and the remainder is put first in the next measure, which must exist.
    /// </summary>
    public static List<Measure> CalculateTies(List<Measure> measures)
    {
        for (var i = 0; i < measures.Count; i++)
        {
            var m = measures[i];

            var intervalLength = m.TimeSignature.BeatUnitLength();
            
            for (var ti = 0; ti < m.LastingEvents.Count; ti++)
            {
                var evt = m.LastingEvents[ti];
                if (!evt.HasType<NoteEvent>())
                {
                    continue;
                }

                var noteEvt = (NoteEvent) evt;

                // For example, in 4/4 a note at 3.5 of length 1 becomes 0.5 here plus 0.5 at time
                // 4, and TiedNote links forward to the second part.
                if (noteEvt.EndTime() > m.EndTime)
                {
                    var newNote = new NoteEvent(
                        m.EndTime, 
                        new BeatLength(noteEvt.EndTime() - m.EndTime), 
                        noteEvt.Semitone, noteEvt.Octave);
                    measures[i + 1].LastingEvents.Insert(0, newNote);
                    
                    noteEvt.Length = new BeatLength(m.EndTime - noteEvt.Time);
                    noteEvt.TiedNote = newNote;
                }

                // A length with no exact type is cut at the end of the current beat unit. The
                // remainder is inserted just after it, so the loop visits it next and may cut it
                // again. For example, 1.25 at 0.5 in 4/4 becomes 0.5 plus 0.75 at 1.0.
                if (Mathf.Abs(noteEvt.Length.DiffToValueOfType()) > Mathf.Epsilon)
                {
                    var intervalEndTime = Measure.GetTimeToEndOfInterval(noteEvt.Time, intervalLength, m);

                    if (noteEvt.Length.Value > intervalEndTime)
                    {
                        var newNote = new NoteEvent(
                            noteEvt.Time + intervalEndTime, 
                            new BeatLength(noteEvt.Length.Value - intervalEndTime), 
                            noteEvt.Semitone, noteEvt.Octave);
                        m.LastingEvents.Insert(ti + 1, newNote);
                        
                        noteEvt.Length = new BeatLength(intervalEndTime);
                        noteEvt.TiedNote = newNote;
                    }
                }
            }
        }
        return measures;
    }


    /// <summary>
    /// Adds the new measure that starts at the time with the end of the previous one.
    /// Also, fits new TimeSignature if some is needed.
    /// </summary>
    private static Measure createNewMeasure(
        List<Measure> measures,
        Measure currentMeasure,
        List<TimeSignatureEvent> timeSignatures,
        ref int tsIndex)
    {
        // Skips to the last signature that starts by the new measure's start, with the allowance
        // applied. tsIndex only ever moves forward.
        while (tsIndex < timeSignatures.Count - 1 &&
               currentMeasure.EndTime + EndTimeAllowance >= timeSignatures[tsIndex + 1].Time)
        {
            tsIndex++;
        }
        
        var measure = new Measure(currentMeasure.EndTime, timeSignatures[tsIndex]);
        measures.Add(measure);
        return measure;
    }

    private static void fillWithTempos(Measure measure, List<TempoEvent> tempos, ref int tempoIndex)
    {
        // tempoIndex is shared across calls, so each tempo goes to exactly one measure: the first
        // one that ends after it.
        while (tempoIndex < tempos.Count && measure.EndTime - Mathf.Epsilon > tempos[tempoIndex].Time)
        {
            if (measure.Tempos == null)
            {
                measure.Tempos = new List<TempoEvent>();
            }
            measure.Tempos.Add(tempos[tempoIndex]);
            tempoIndex++;
        }
    }

    /// <summary>
    /// True only for a single rest. A measure holding several rests does not count as empty.
    /// </summary>
    public bool IsEmpty()
    {
        return LastingEvents.Count == 1 && LastingEvents[0].HasType<RestEvent>();
    }
    
    public override string ToString()
    {
        // Needs at least one event, because the end time is read from the last one.
        return String.Format(
            "Time: [{0}, {1}[    Currently: [{0}, {2}[    {3} event(s)",
            Time, EndTime, LastingEvents[LastingEvents.Count - 1].EndTime(), LastingEvents.Count);
    }

    /// <summary>
    /// Adds the event to the measure.
    /// Throws an exception if event time is outside the measure's time.
    /// </summary>
    private void addLastingEvent(LastingEvent ev)
    {
        // EndTime is exclusive, so an event at exactly EndTime belongs to the next measure.
        if (ev.Time < Time || ev.Time >= EndTime)
        {
            throw new Exception(
                String.Format(
                    "Invalid event starting time ({0}) for measure [{1}, {2}[",
                    ev.Time, Time, EndTime));
        }
        
        LastingEvents.Add(ev);
    }


    /// <summary>
    /// Generates rests of the most commonly used types to fill in the space between <paramref name="restTime"/>
    /// and <paramref name="time"/>.
    /// Returns the restTime equal to <paramref name="time"/> or the end of the Measure.
    /// </summary>
    private static float divideTimeIntoRests(float restTime, float time, Measure measure)
    {
        // Example in 4/4 (strong 2, unit 1, sub-unit 0.5): filling from 0.5 to 4 gives rests of
        // 0.5, 1 and 2.
        var ts = measure.TimeSignature;
        // The strong beat interval is the interval where strong beat falls as set in the time signature.
        var strongBeatInterval = ts.StrongBeatInterval();
        // The unit beat interval is the smallest interval that is generally accepted in a signature; quarters
        // for 4/4, dotted quarters for 6/8 or halves for 2/2.
        var unitBeatInterval = ts.BeatUnitLength();
        // The semi-unit beat length is used to resolve situations like 6/8 where divide it for 3/8
        var semiUnitBeatLength = ts.BeatSubUnitLength();

        // Rests never cross the bar line, and the returned time never exceeds EndTime.
        time = Mathf.Min(time, measure.EndTime);
        
        // The loop below shouldn't execute more than 3 times. We setup unlooper safeguard nonetheless
        var safeguard = new Unloop(100);
        // A leftover shorter than MinRestLength stays unfilled, so the returned value can be
        // slightly below time.
        while (restTime < time - MinRestLength)
        {
            float restLength;
            // First we check if we are in a strong interval and if the rests length until the next strong beat
            // is shorter than the whole measure. If so we fit as many strong rests as possible and repeat the loop
            // until all of the time is filled.
            if (IsTimeAtIntervalStart(restTime, strongBeatInterval, measure) && restTime + strongBeatInterval <= time)
            {
                // Takes as many whole strong intervals as fit. For example, 4 quarters of space
                // with a strong interval of 2 gives one rest of 4.
                restLength = (int) ((time - restTime) / strongBeatInterval) * strongBeatInterval;
            }
            // If the above fails, we then try to divide the time until the strong beat into equal unit beat
            // intervals. This ensures that for example in 6/8 each 
            else if (IsTimeAtIntervalStart(restTime, unitBeatInterval, measure) && restTime + unitBeatInterval <= time)
            {
                restLength = unitBeatInterval;
            }
            // When we know that we don't need to divide the measure into strong or unit interval rests,
            // we divide the measure intervals into semi-unit. This resolves cases where for example 5/8 would
            // not be divided into a nice sheet by thirds. 
            else if (IsTimeAtIntervalStart(restTime, semiUnitBeatLength, measure) &&
                     restTime + semiUnitBeatLength <= time) 
            {
                restLength = semiUnitBeatLength;
            }
            // This happens when the rest time is in the middle of the semi-unit interval.
            // We make the rest fit into the interval so the next iteration doesn't have problems.
            else if (restTime + semiUnitBeatLength <= time)
            {
                restLength = GetTimeToEndOfInterval(restTime, semiUnitBeatLength, measure);
            }
            // This means that the rest is too short to be nicely fit into a measure. We just make a note
            // out of it and let vertical spacer deal with it later (if it's not too short that is)
            else
            {
                restLength = time - restTime;
            }
            
            // BeatLength(float) picks the nearest type, while Value keeps the exact length of the
            // rest.
            var segment = new RestEvent(restTime, new BeatLength(restLength));
            measure.addLastingEvent(segment);
            restTime += restLength;
            safeguard++;
        }

        return restTime;
    }

    /// <summary>
    /// Measured from the measure start, so each measure keeps its own grid. Mathf.Approximately
    /// absorbs float drift.
    /// </summary>
    public static bool IsTimeAtIntervalStart(float time, float interval, Measure measure)
    {
        var timePassed = (time - measure.Time) / interval;
        return Mathf.Approximately((timePassed), (int) timePassed);
    }
    
    /// <summary>
    /// Returns the full interval at a boundary, never 0. For example, time 0.5 with interval 1
    /// returns 0.5.
    /// </summary>
    public static float GetTimeToEndOfInterval(float time, float intervalLength, Measure measure)
    {
        var timePassed = time - measure.Time;
        var intervalsPassed = timePassed / intervalLength;

        if (Mathf.Approximately(intervalsPassed, (int) intervalsPassed))
        {
            return intervalLength;
        }
        else
        {
            // timePassed does not have to be exactly equal to interval times intervalsPassed, there is small error.
            return intervalLength - (timePassed - ((int) intervalsPassed * intervalLength));
        }            
    }
}
