/*
 * On first access builds a name-to-sprite map from the parallel Names and Sprites arrays and
 * caches it; a repeated name keeps the later sprite.
 */
using System.Collections.Generic;
using UnityEngine;

// hack to keep notes prefabs in one level prefab
public class MiniVampySprites : MonoBehaviour {
	public Sprite[] Sprites;
	public string[] Names;
	private Dictionary<string, Sprite> spritesMap;

	public Dictionary<string, Sprite> SpritesMap
	{
		get {
			if (spritesMap == null) {
				spritesMap = new Dictionary<string, Sprite>();
				for (int i = 0; i < Sprites.Length; i++) {
					spritesMap[Names[i]] = Sprites[i];
				}
			}
			return spritesMap;
		}
	}
}
