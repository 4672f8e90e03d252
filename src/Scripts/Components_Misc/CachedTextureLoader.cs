/*
 * Memoizes sprites per key: Get returns a cached sprite, or else calls the subclass's load once
 * and stores the result, null included.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CachedTextureLoader<T>
{
    private Dictionary<T, Sprite> cache = new Dictionary<T, Sprite>();

    protected abstract Sprite load(T indexer);

	public Sprite Get(T indexer)
	{
		if (cache.TryGetValue(indexer, out Sprite textureFromCache))
		{
            return textureFromCache;
        }

		var texture = load(indexer);
		cache[indexer] = texture;
		return texture;
    }
}
