/*
 * Base for rest skinners, holding a size string and a string-keyed material cache.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class RestSkinner
{
    protected string size;
    protected Dictionary<string, Material> cachedMaterials = new Dictionary<string, Material>();

    public abstract void LoadRest(Renderer body, BeatLengthType beatLength);
}
