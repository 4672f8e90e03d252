public static class Scales
{
    // The diatonic steps of C major from the recorder's low C: 0 C, 1 D, ... 7 C6, 8 D6.
    public static int DiatonicNoteOf(int diatonicStep)
    {
        return diatonicStep / 7 * 12 + Notes.ToneToSemitone(diatonicStep % 7);
    }
}
