/*
 * Chooses auto-play off, or one of Albert, Albert_With_Holes, Recorder.
 */
using UnityEngine;
using UnityEngine.Events;

public enum AutoPlayType
{
    Disabled,
    Albert,
    Albert_With_Holes,
    Recorder
}
