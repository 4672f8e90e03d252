/// <summary>
/// Player input mode: Recorder, or Buttons for the no-recorder choice.
/// </summary>
public enum GameInputType
{
    Recorder,
    Buttons
}
