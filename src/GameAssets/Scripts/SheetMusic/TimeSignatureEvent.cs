using System;

/// <summary>
/// Describes a time signature used in a measure.
/// How many <see cref="LastingEvent">notes</see> fit into a <see cref="Measure"/> depends on the time signature.
/// The length of a measure depends on the tempo, which is a part of <see cref="TempoEvent"/>.
/// </summary>
public class TimeSignatureEvent : TimedEvent
{
    /// <summary>
    /// The top value of the time signature
    /// </summary>
    public int BeatsPerMeasure;

    /// <summary>
    /// The bottom value of the time signature
    /// </summary>
    public BeatLength BeatNoteValue;
    
    /// <summary>
    /// Takes a ready BeatLength, which may be dotted.
    /// </summary>
    public TimeSignatureEvent(float time, int beatsPerMeasure, BeatLength beatUnitLength) : base(time)
    {
        BeatsPerMeasure = beatsPerMeasure;
        BeatNoteValue = beatUnitLength;
    }

    /// <summary>
    /// Takes the denominator: 4 gives a quarter (1.0) and 8 gives an eighth (0.5). Any value other
    /// than a power of two from 1 to 256 throws.
    /// </summary>
    public TimeSignatureEvent(float time, int beatsPerMeasure, int beatUnitLength) : base(time)
    {
        BeatsPerMeasure = beatsPerMeasure;
        BeatNoteValue = BeatLength.CreateFromPowerOfTwo(beatUnitLength);
    }

    /// <summary>
    /// Gets the length of the measure in units as described in <see cref="BeatLength.Value"/>
    /// </summary>
    public float Length()
    {
        // In quarter units: 6/8 gives 6 × 0.5 = 3, and 3/4 gives 3.
        return BeatsPerMeasure * BeatNoteValue.Value;
    }

    /// <summary>
    /// Gets the end time for this time signature event alone (Time + Length).
    /// </summary>
    public float EndTime()
    {
        return Time + Length();
    }

    // Strong beat is the beat where the accent comes in music. Strong beats are the first of multiple of 3 beats
    // in the measure, typically (we ignore measures of 4 beats as accenting makes no sense for those).
    public float StrongBeatInterval()
    {
        // Examples: 6/8 gives 1.5, 3/4 gives 3 (the whole measure), 4/4 and 5/4 give 2, and a
        // single-beat signature gives one beat.
        if (BeatsPerMeasure > 1)                            // Turns out you can have 4/1 time signature... who knew . . . 
        {
            if (BeatsPerMeasure % 3 == 0)
            {
                return BeatNoteValue.Value * 3;
            }

            return BeatNoteValue.Value * 2;
        }

        return BeatNoteValue.Value;
    }

    // Defines the smallest unit beat lenth for a given signature. For example, 4/4 can be divided into quarters,
    // 6/8 is divided into groups of three eighths, and so on. In theory you could have 5/1 signature where the smallest possible beat
    // is the whole. In such an unlikely signature only the wholes and the fours would be used at lengths too.
    // (The fours are displayed as lenght 2 at the moment but that's another issue . . . )
    public float BeatUnitLength()
    {
        // 3 beats is excluded, so 3/4 keeps single quarters, while 6/8 and 9/8 group into 1.5.
        if (BeatsPerMeasure != 3 && BeatsPerMeasure % 3 == 0)
        {
            return BeatNoteValue.Value * 3;
        }

        return BeatNoteValue.Value;
    }

    public float BeatSubUnitLength()
    {
        // We only care about 3 sizes of beat intervals, strong, normal(unit) and semi-unit.
        // If beats are multiple of three, the semi-unit interval becomes one third of the unit interval
        // not dividing the unit interval by half.
        if (BeatsPerMeasure != 3 && BeatsPerMeasure % 3 == 0)
        {
            return BeatNoteValue.Value;
        }

        return BeatNoteValue.Value / 2;
    }

    /// <summary>
    /// Compares numbers only and ignores Time. This is an overload, not an override, so collections
    /// still use reference equality. other must not be null.
    /// </summary>
    public bool Equals(TimeSignatureEvent other)
    {
        return BeatsPerMeasure == other.BeatsPerMeasure && BeatNoteValue.Value == other.BeatNoteValue.Value;
    }

    public override string ToString()
    {
        // Uses only the beat type, so a dotted beat prints as its plain denominator.
        return BeatsPerMeasure + "/" + BeatNoteValue.Type.ToPowerOfTwo();
    }
}
