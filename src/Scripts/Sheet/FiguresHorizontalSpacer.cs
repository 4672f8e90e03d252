/*
 * Computes x offsets for a measure's events from their durations, optionally stretching them to a
 * fixed width.
 */
using System.Collections.Generic;
using UnityEngine;

public static class FiguresHorizontalSpacer
{
    public static List<float> GetOffsetsInX(List<LastingEvent> events, FiguresHorizontalConfig config)
    {
        // When MaxSize is positive, offsets are scaled so that the last offset, plus the last
        // event's length when WasteLastEventSize is set, equals MaxSize. For example, offsets 0,
        // 1, 2 with a last length of 1 and MaxSize 6 become 0, 2, 4.
        List<float> offsets = getSimpleOffsetsInX(events, config);

        if (config.MaxSize > 0 && events.Count > 0)
        {
            float total = offsets[offsets.Count - 1];
            if (config.WasteLastEventSize) { total += getLastingEventLength(events[events.Count - 1], config); }

            if (total > 0)
            {
                float factor = config.MaxSize / total;
                for (int i = 0; i < offsets.Count; i++) { offsets[i] *= factor; }
            }
        }

        return offsets;
    }

    private static List<float> getSimpleOffsetsInX(List<LastingEvent> events, FiguresHorizontalConfig config)
    {
        List<float> res = new List<float>();
        if (events.Count > 0)
        {
            float offset = 0;
            for (int i = 0; i < events.Count; i++)
            {
                NoteEvent noteEv = events[i] as NoteEvent;
                // An accidental adds 0.5 before the note's own offset, so it moves that note and
                // every later one.
                if (noteEv != null && Notes.IsAccidental(noteEv.Semitone)) { offset += 0.5f; }
                
                res.Add(offset);
                offset += getLastingEventLength(events[i], config);
            }
        }
        return res;
    }

    /// <summary>
    /// Length is the value raised to DistancePowerValue, times DistanceMultiplier; with the
    /// defaults, half a beat gives about 0.64.
    /// </summary>
    private static float getLastingEventLength(LastingEvent lastingEvent, FiguresHorizontalConfig config)
    {
        float res = lastingEvent.Length.Value;
        if (config.DistancePowerValue != 1) { res = Mathf.Pow(res, config.DistancePowerValue); }
        return res * config.DistanceMultiplier;
    }
}
