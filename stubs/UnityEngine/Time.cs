// Stand-in for UnityEngine.Time: game time that follows the host's fixed 1/60 s frames (StandIn.Engine.Step).
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeValue;
        internal static double unscaledTimeValue;
        internal static float deltaTimeValue;
        internal static float unscaledDeltaTimeValue;
        internal static int frameCountValue;
        private static float timeScaleValue = 1f;

        public static float time
        {
            get { return (float)timeValue; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledTimeValue; }
        }

        public static float deltaTime
        {
            get { return deltaTimeValue; }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledDeltaTimeValue; }
        }

        /// <summary>
        /// Unlike Unity's real clock, which advances within a frame, this returns the unscaled time
        /// taken at the frame's start.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)unscaledTimeValue; }
        }

        public static int frameCount
        {
            get { return frameCountValue; }
        }

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = value; }
        }
    }
}
