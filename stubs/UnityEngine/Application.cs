// Stand-in for Unity's Application: the data folder (setting FLUTEMASTER_DATA), the platform, OpenURL (printed) and Quit (a flag the host reads).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        public static bool hasQuit { get; set; }

        public static bool isPlaying => true;

        /// <summary>
        /// Never true here, because platform returns only the three desktop players; Unity reports
        /// true on Android and iOS players.
        /// </summary>
        public static bool isMobilePlatform => platform == RuntimePlatform.Android;

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows())
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("FLUTEMASTER_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".flutemaster");
                }
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("[OpenURL] " + url);
        }

        public static void Quit()
        {
            hasQuit = true;
        }
    }
}
