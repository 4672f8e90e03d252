using System;
using UnityEngine;

// hack to keep the vampies' body atlases in one prefab: the frames of each note (by flute index) and the dark ones of a failed note
public class VampySpritesBody : MonoBehaviour
{
	[Serializable]
	public class Atlas
	{
		public Sprite[] Frames = new Sprite[0];
	}

	public Atlas[] Notes = new Atlas[0];
	public Atlas NormalDark = new Atlas();
	public Atlas NormalFrankyDark = new Atlas();
	public Atlas HigherDark = new Atlas();
	public Atlas HigherFrankyDark = new Atlas();

	public Sprite[] Get(int fluteIndex)
	{
		return fluteIndex >= 0 && fluteIndex < Notes.Length ? Notes[fluteIndex].Frames : new Sprite[0];
	}

	// Low or higher notes, natural or accidental ("Franky"), as CachedVampySpritesLoader.GetFail picks them.
	public Sprite[] GetFail(int fluteIndex)
	{
		bool isLow = fluteIndex < 12;
		bool isAccidental = Flute.IsAccidental(fluteIndex);
		if (isLow)
		{
			return isAccidental ? NormalFrankyDark.Frames : NormalDark.Frames;
		}
		return isAccidental ? HigherFrankyDark.Frames : HigherDark.Frames;
	}
}
