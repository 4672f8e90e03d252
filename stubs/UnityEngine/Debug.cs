// Stand-in for Unity's Debug: each log call writes one line to standard output ("[Log] ...", "[Warning] ...", "[Error] ...", "[Exception] ...").
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);

        public static void LogException(Exception exception)
        {
            Write("Exception", exception == null ? null : exception.GetType().FullName + ": " + exception.Message);
        }

        private static void Write(string kind, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine("[" + kind + "] " + text.Replace("\r\n", "\n").Replace("\n", " | "));
        }
    }
}
