/*
 * Touch while any touch is active, otherwise mouse; this is checked afresh on each read.
 */
using UnityEngine;

public static class PointerInput
{
	public static InputMode InputMode {
		get { return Input.touchCount > 0 ? InputMode.Touch : InputMode.Mouse; }
	}
}
