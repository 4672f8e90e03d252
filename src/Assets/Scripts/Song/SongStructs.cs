/*
 * Converter output: the song's tempo and timing limits, plus each note's start and length in
 * seconds and its flute index.
 */
using System.Collections.Generic;

public class Song
{
	public float bpm;
	public float minDurationWithTail;
	public float ticksPerQuarterNote;
	public List<SongNote> notes = new();
}

public class SongNote
{
	public float time;
	public float length;
	public int fluteIndex;
	public int alter = int.MinValue;
	public int indexInSong;
}
