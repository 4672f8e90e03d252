using System.Collections.Generic;
using MusicXml.Domain;

[System.Serializable]
public class FiguresVerticalConfig
{
    public float NoteSpotHeight;
}

/// <summary>
/// This class provides functionality for calculating the Y offset for each figure. It's important that all of the
/// methods have no unity dependencies. This way they should be testable without launching the unity editor
/// </summary>
public static class FiguresVerticalSpacer
{
    /// <summary>
    /// The events and xmlEvents lists are read in parallel by index, so xmlEvents needs at least
    /// events.Count entries. Anything that is not a NoteEvent gets offset 0. A note moves one
    /// NoteSpotHeight per step and seven steps per octave away from octave 4.
    /// </summary>
    public static List<float> GetOffsetsInY(List<LastingEvent> events, List<Note> xmlEvents, FiguresVerticalConfig config)
    {
        var offsetList = new List<float>();
        for (var i = 0; i < events.Count; i++)
        {
            var offsetInTones = 0.0f;
            if (events[i].HasType<NoteEvent>())
            {
                var nEvent = (NoteEvent) events[i];
                offsetInTones = (Notes.SemitoneToTone(Notes.ToneNameToSemitone(xmlEvents[i].Pitch.Step[0])) - 6) * config.NoteSpotHeight + 
                    (nEvent.Octave - 4) * 7 * config.NoteSpotHeight;
            }

            offsetList.Add(offsetInTones);
        }

        return offsetList;
    }
}
