// Stand-in for Unity's AudioSettings and AudioListener: a fixed output rate and the global pause switch.
namespace UnityEngine
{
    public static class AudioSettings
    {
        public static int outputSampleRate => 48000;
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }
}
