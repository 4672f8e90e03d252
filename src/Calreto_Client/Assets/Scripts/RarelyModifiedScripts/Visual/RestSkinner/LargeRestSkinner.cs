/*
 * Rest skinner with size set to Large.
 */
using UnityEngine;

public class LargeRestSkinner : DefaultRestSkinner
{
    public LargeRestSkinner() {
        size = "Large";
    }
}
