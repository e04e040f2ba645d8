// Stand-in for UnityEngine.Debug (Unity engine): prints the log to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get; internal set; }

        public static void Log(object message) { Print(LogType.Log, "" + message); }

        public static void Log(object message, Object context) { Log(message); }

        public static void LogError(object message) { Print(LogType.Error, "Error: " + message); }

        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception) { Print(LogType.Exception, "Exception: " + exception); }

        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        private static void Print(LogType type, string text)
        {
            Engine.Write(text);
            // Listeners get an empty stack trace and prefixed error or exception text, while Unity
            // passes the bare message and a trace.
            Application.Logged(text, "", type);
        }
    }
}
