/// <summary>
/// When a key listener fires: the press frame, each held frame, or the release frame.
/// </summary>
public enum KeyState
{
	PressedThisFrame,
	HoldDown,
	UpPressed
}
