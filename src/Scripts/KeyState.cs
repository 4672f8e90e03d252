public enum KeyState
{
	PressedThisFrame,
	Down = PressedThisFrame,
	DownPressed = PressedThisFrame,
	pressed = PressedThisFrame,
	HoldDown,
	UpPressed,
	released = UpPressed
}
