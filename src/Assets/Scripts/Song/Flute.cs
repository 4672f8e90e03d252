using UnityEngine;

// The soprano recorder's notes: a flute index counts semitones above its lowest note, C5 (MIDI 72), up to D7.
public static class Flute
{
    public const int NUniqueNotes = 27;
    private const int LowestOctave = 5;

    // Hole states (0 open, 1 closed, 2 half) written thumb, L1, L2, L3, R1, R2, R3, R4; the arrays hold them R4 first, thumb last.
    public static readonly int[][] FingerPositionsBaroque = Fingerings(
        "11111111", "11111112", "11111110", "11111120", "11111100", "11111011", "11110110", "11110000", "11101120",
        "11100000", "11011000", "11000000", "10100000", "01100000", "00100000", "00111110", "21111100", "21111010",
        "21101000", "21110000", "21010000", "21100000", "21101110", "21101100", "21001100", "21011011", "21011010");

    public static readonly int[][] FingerPositionsGerman = Fingerings(
        "11111111", "11111112", "11111110", "11111120", "11111100", "11111000", "11110111", "11110000", "11101120",
        "11100000", "11011000", "11000000", "10100000", "01100000", "00100000", "00111110", "21111100", "21111000",
        "21101000", "21110000", "21010000", "21100000", "21101110", "21101100", "21001100", "21011011", "21011010");

    private static readonly Color[] toneColors =
    {
        new Color(0.89f, 0.11f, 0.18f), // C
        new Color(0.96f, 0.49f, 0.13f), // D
        new Color(0.98f, 0.84f, 0.10f), // E
        new Color(0.42f, 0.74f, 0.27f), // F
        new Color(0.11f, 0.66f, 0.84f), // G
        new Color(0.36f, 0.33f, 0.74f), // A
        new Color(0.84f, 0.24f, 0.60f)  // B
    };

    private static readonly string[] englishNames = { "C", "D", "E", "F", "G", "A", "B" };
    private static readonly string[] germanNames = { "C", "D", "E", "F", "G", "A", "H" };
    private static readonly string[] neoLatinNames = { "Do", "Re", "Mi", "Fa", "Sol", "La", "Si" };
    private static readonly string[] neoLatinTiNames = { "Do", "Re", "Mi", "Fa", "Sol", "La", "Ti" };

    private static int[][] Fingerings(params string[] holes)
    {
        var positions = new int[holes.Length][];
        for (var i = 0; i < holes.Length; i++)
        {
            positions[i] = new int[8];
            for (var hole = 0; hole < 8; hole++)
                positions[i][hole] = holes[i][7 - hole] - '0';
        }
        return positions;
    }

    public static int[] GetFingerPositions(RecorderType type, int fluteIndex)
    {
        return type == RecorderType.German ? FingerPositionsGerman[fluteIndex] : FingerPositionsBaroque[fluteIndex];
    }

    public static int PitchToFluteIndex(int octave, int tone, int alter)
    {
        return (octave - LowestOctave) * 12 + Notes.ToneToSemitone(tone) + alter;
    }

    public static int FluteIndexToOctave(int fluteIndex)
    {
        return LowestOctave + (int)System.Math.Floor(fluteIndex / 12f);
    }

    public static int NameToFluteIndex(string noteName)
    {
        return Notes.NameToIndex(noteName) - (LowestOctave + 1) * 12;
    }

    // The name of the note's sound file and sprite folder: "C", "C#" or "Db", "D6"; the lowest octave has no number.
    public static string FluteIndexToName(int fluteIndex, bool withOctave, char accidental = '#')
    {
        var name = Notes.SemitoneToName(fluteIndex);
        if (accidental != '#' && IsAccidental(fluteIndex))
            name = Notes.SemitoneToName(fluteIndex + 1) + accidental;

        var octave = FluteIndexToOctave(fluteIndex);
        return withOctave && octave > LowestOctave ? name + octave : name;
    }

    public static bool IsAccidental(int fluteIndex)
    {
        return Notes.IsAccidental(fluteIndex);
    }

    // A sharp (alter 1) is named after the natural below the index, a flat (alter -1) after the natural at the index.
    public static string FluteIndexToLocalizedName(VampyNameDisplayType type, int fluteIndex, int alter)
    {
        var tone = Notes.SemitoneToTone(alter == 1 ? fluteIndex - 1 : fluteIndex);
        switch (type)
        {
            case VampyNameDisplayType.None:
                return "";
            case VampyNameDisplayType.NameH:
                if (tone == 6 && alter == -1)
                    return "B";
                return germanNames[tone] + AccidentalSymbol(alter);
            case VampyNameDisplayType.NameNeoLatin:
                return neoLatinNames[tone] + AccidentalSymbol(alter);
            case VampyNameDisplayType.NameNeoLatinTi:
                return neoLatinTiNames[tone] + AccidentalSymbol(alter);
            default:
                return englishNames[tone] + AccidentalSymbol(alter);
        }
    }

    private static string AccidentalSymbol(int alter)
    {
        return alter == 1 ? "#" : alter == -1 ? "b" : "";
    }

    public static Color FluteIndexToColor(int fluteIndex)
    {
        return toneColors[Notes.SemitoneToTone(fluteIndex)];
    }

    public static Color FluteIndexToBrightColor(int fluteIndex)
    {
        return Color.Lerp(FluteIndexToColor(fluteIndex), Color.white, 0.5f);
    }

    // Lane 6 is the lowest hole (R4) and lane 0 the highest (L1): C sits on lane 6, B on lane 0, sharps on their natural's lane.
    public static int FluteIndexToLaneGerman(int fluteIndex)
    {
        return 6 - Notes.SemitoneToTone(fluteIndex);
    }

    public static int FluteIndexToLaneBaroque(int fluteIndex)
    {
        return 6 - Notes.SemitoneToTone(fluteIndex);
    }
}
