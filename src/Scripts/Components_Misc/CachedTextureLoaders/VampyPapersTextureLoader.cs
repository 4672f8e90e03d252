/*
 * Builds a Resources path from the prefix, the note name of fluteIndex % 12, and a "6" suffix
 * above octave 5. The base class caches the loaded sprite per index.
 */
using UnityEngine;

public class VampyPapersTextureLoader : CachedTextureLoader<int>
{
    private string resourcesPath;

    public VampyPapersTextureLoader(string resourcesPath)
    {
		this.resourcesPath = resourcesPath;
    }

	protected override Sprite load(int fluteIndex)
	{
		string noteName = Notes.SemitoneToName(fluteIndex % 12);
		int octave = Flute.FluteIndexToOctave(fluteIndex);
		string fileName = resourcesPath + noteName + (octave > 5 ? "6" : "");
		return Resources.Load<Sprite>(fileName);
    }
}
