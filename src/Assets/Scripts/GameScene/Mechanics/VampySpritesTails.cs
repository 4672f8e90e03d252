using System.Collections.Generic;
using UnityEngine;

// hack to keep the tail sprites in one prefab: Names[i] is the note name of Sprites[i]
public class VampySpritesTails : MonoBehaviour
{
	public Sprite[] Sprites = new Sprite[0];
	public string[] Names = new string[0];
	private Dictionary<int, Sprite> spritesByFluteIndex;

	public void Init()
	{
		spritesByFluteIndex = new Dictionary<int, Sprite>();
		for (int i = 0; i < Sprites.Length; i++)
		{
			spritesByFluteIndex[Flute.NameToFluteIndex(Names[i])] = Sprites[i];
		}
	}

	public Sprite Get(int fluteIndex)
	{
		spritesByFluteIndex.TryGetValue(fluteIndex, out Sprite sprite);
		return sprite;
	}
}
