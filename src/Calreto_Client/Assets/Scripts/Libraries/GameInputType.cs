public enum GameInputType
{
    Recorder,
    Buttons,
    Microphone = Recorder,
    DevicesMicAndKeyboard = Recorder
}
