/*
 * Recorder fingering system: German or Baroque.
 */
using UnityEngine;
using UnityEngine.Events;

public enum RecorderType
{
    German,
    Baroque
}
