/// <summary>
/// Whether pointer input is touch or mouse.
/// </summary>
public enum InputMode
{
	Mouse,
	Touch
}
