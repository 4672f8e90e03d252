using UnityEngine;

/// <summary>
/// Holds a single GameObject.
/// </summary>
public class KeyboardItemSelectionEvent
{
	public GameObject Object;
}
