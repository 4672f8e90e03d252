/// <summary>
/// Converts between MIDI note indices, names such as "C#4" or "Bb", and two positions within an
/// octave: the semitone 0–11 above C and the tone 0–6 counting the letters C to B.
/// </summary>
public static class Notes
{
    private static readonly int[] toneSemitones = { 0, 2, 4, 5, 7, 9, 11 };
    /// <summary>
    /// A sharp shares the tone of the letter below it, so C# (1) gives tone 0, like C.
    /// </summary>
    private static readonly int[] semitoneTones = { 0, 0, 1, 1, 2, 3, 3, 4, 4, 5, 5, 6 };
    private static readonly string[] semitoneNames = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };

    // Note index is the MIDI number (C4 = 60); a name without octave is in octave 5, the recorder's lowest.
    private const int DefaultOctave = 5;

    /// <summary>
    /// A character other than the letters C to B gives -1, and the table lookups that use it then
    /// throw.
    /// </summary>
    public static int ToneNameToTone(char step)
    {
        return "CDEFGAB".IndexOf(char.ToUpperInvariant(step));
    }

    public static int ToneNameToSemitone(char step)
    {
        return toneSemitones[ToneNameToTone(step)];
    }

    public static int ToneToSemitone(int tone)
    {
        return toneSemitones[tone];
    }

    public static int SemitoneToTone(int semitone)
    {
        return semitoneTones[IndexToSemitone(semitone)];
    }

    public static bool IsAccidental(int semitone)
    {
        return semitoneNames[IndexToSemitone(semitone)].Length > 1;
    }

    public static string SemitoneToName(int semitone)
    {
        return semitoneNames[IndexToSemitone(semitone)];
    }

    /// <summary>
    /// Folds any index, negative ones too, into 0–11: -1 gives (-1 % 12 + 12) % 12 = 11, which is
    /// B.
    /// </summary>
    public static int IndexToSemitone(int noteIndex)
    {
        return (noteIndex % 12 + 12) % 12;
    }

    /// <summary>
    /// 61 gives semitone 1 and octave 61 / 12 - 1 = 4, so "C#4".
    /// </summary>
    public static string IndexToName(int noteIndex)
    {
        return SemitoneToName(noteIndex) + (noteIndex / 12 - 1);
    }

    public static int NameToIndex(string name)
    {
        var semitone = ToneNameToSemitone(name[0]);
        var i = 1;
        // Each # raises and each b lowers a semitone, so "Bb3" gives 11 - 1 = 10, then (3 + 1) *
        // 12 + 10 = 58.
        for (; i < name.Length && (name[i] == '#' || name[i] == 'b'); i++)
            semitone += name[i] == '#' ? 1 : -1;

        var octave = i < name.Length ? int.Parse(name.Substring(i)) : DefaultOctave;
        return (octave + 1) * 12 + semitone;
    }
}
