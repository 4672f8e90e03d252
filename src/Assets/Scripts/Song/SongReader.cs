/*
 * Converts a parsed score into a Song and checks whether two songs match within a 0.001 tolerance,
 * logging each note that differs.
 */
using MusicXml;
using MusicXml.Domain;
using UnityEngine;

public static class SongReader
{
    public static Song LoadSong(ScorePartWise score)
    {
        // A fresh converter is made for each call, so no state carries over between scores.
        return new MusicXMLToSongConverter().ConvertScoreXmlToSong(score);
    }
    
    public static bool AreEqualSongs(Song a, Song b)
    {
        // The non-short-circuit & evaluates every part, so note differences are logged even when
        // the tempos already differ.
        return FloatExtensions.Approximately(a.bpm, b.bpm, 0.001f) &
               FloatExtensions.Approximately(a.minDurationWithTail, b.minDurationWithTail, 0.001f) &
               AreEqualNoteLists(a, b);
    }

    private static bool AreEqualNoteLists(Song a, Song b)
    {
        var equal = true;
        for (var i = 0; i < a.notes.Count && i < b.notes.Count; i++)
        {
            var aSongNote = a.notes[i];
            var bSongNote = b.notes[i];
            
            if (!AreEqualSongNotes(aSongNote, a, bSongNote, b))
            {
                Debug.Log(
                    $"Note {i} is not equal | " + 
                    $"Length: {aSongNote.length} vs {bSongNote.length} | " + 
                    $"Time: {aSongNote.time} vs {bSongNote.time}");
                equal = false;
            }
        }

        // Differences are logged over the shared prefix before a count mismatch fails the
        // comparison.
        if (a.notes.Count != b.notes.Count)
            return false;
        
        return equal;
    }
    
    private static bool AreEqualSongNotes(SongNote a, Song aSong, SongNote b, Song bSong)
    {
        return a.fluteIndex == b.fluteIndex && a.indexInSong == b.indexInSong &&
               CompareLength(a, aSong, b, bSong) &&
               FloatExtensions.Approximately(a.time, b.time, 0.001f);
    }

    private static bool CompareLength(SongNote a, Song aSong, SongNote b, Song bSong)
    {
        // Two notes that are both at or below their song's minimum playable length count as equal,
        // whatever their exact values.
        if (a.length <= MinNoteDuration(aSong) && b.length <= MinNoteDuration(bSong))
            return true;
            
        return FloatExtensions.Approximately(a.length, b.length, 0.001f);
    }

    /// <summary>
    /// Takes the larger of minDurationWithTail and one tick. For example, at 120 bpm with 4 ticks
    /// per quarter this is max(0.2, 0.125) = 0.2 s.
    /// </summary>
    private static float MinNoteDuration(Song song)
    {
        var quarterNoteDuration = 60 / song.bpm;
        var minFlutePlayDuration = 1 / song.ticksPerQuarterNote * quarterNoteDuration;
        return Mathf.Max(song.minDurationWithTail, minFlutePlayDuration);
    }
}
