/*
 * Lists a song's distinct notes that the active profile hasn't learned, ordered by the main game's
 * unlock sequence and then ascending for any others.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class LearnedNotes
{
	/// <summary>
	/// Each number pairs with the name at the same index.
	/// </summary>
	public static readonly int[] NotesUnlockOrderInt = { 11, 9, 7, 12, 14, 4, 2, 0, 5 };
	public static readonly string[] NotesUnlockOrderString = { "B", "A", "G", "C6", "D6", "E", "D", "C", "F" };

	public static List<int> GetNotYetLearnedNotesFromSong(Song song, bool excludeMainGameNotes = false)
	{
		HashSet<int> learnedNotes = UserProfile.Active.GetLearnedNotes();
		HashSet<int> songNotes = new HashSet<int>();
		foreach (SongNote note in song.notes)
		{
			if (!learnedNotes.Contains(note.fluteIndex) && !songNotes.Contains(note.fluteIndex))
			{
				songNotes.Add(note.fluteIndex);
			}
		}

		List<int> notesSorted = new List<int>();
		foreach (int note in NotesUnlockOrderInt)
		{
			if (songNotes.Contains(note))
			{
				if (!excludeMainGameNotes)
				{
					notesSorted.Add(note);
                }
				
                // Removed even when excluded, so only extra notes survive. E.g. unlearned {4, 13,
                // 11} gives [11, 4, 13], or [13] with excludeMainGameNotes.
                songNotes.Remove(note);
			}
		}

		// Anything that's left should be extra notes not used in the main game.
		List<int> notesLeft = new List<int>(songNotes);
		notesLeft.Sort();
		notesSorted.AddRange(notesLeft);
		return notesSorted;
	}
}
