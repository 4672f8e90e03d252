// Stand-in for Unity's Debug: each log call writes one line to standard output ("[Log] ...", "[Warning] ...", "[Error] ...", "[Exception] ...");
// with the setting FLUTEMASTER_STACK set, an exception's stack trace follows it.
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
            if (exception != null && !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FLUTEMASTER_STACK")))
            {
                Console.Out.WriteLine(exception.StackTrace);
            }
        }

        private static void Write(string kind, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine("[" + kind + "] " + text.Replace("\r\n", "\n").Replace("\n", " | "));
        }
    }
}
