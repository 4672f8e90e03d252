/*
 * Rest skinner with size set to Medium.
 */
using UnityEngine;

public class MediumRestSkinner : DefaultRestSkinner
{
    public MediumRestSkinner() {
        size = "Medium";
    }
}
