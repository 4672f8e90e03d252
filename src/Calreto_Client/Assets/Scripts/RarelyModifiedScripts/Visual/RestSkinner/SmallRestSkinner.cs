/*
 * Rest skinner with size set to Small.
 */
using UnityEngine;

public class SmallRestSkinner : DefaultRestSkinner
{
    public SmallRestSkinner() {
        size = "Small";
    }
}
