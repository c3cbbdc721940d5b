// Stand-in for UnityEngine.Debug (plain headless engine replacement): everything logged goes to
// standard output, a line a message.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>Where log lines go; the host and tests may replace it.</summary>
        public static Action<LogType, string> Sink = (type, text) => Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
        public static bool isDebugBuild => true;

        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Sink(LogType.Log, Text(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Sink(LogType.Warning, Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Sink(LogType.Error, Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Sink(LogType.Exception, exception.ToString());
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogAssertion(object message) => Sink(LogType.Assert, Text(message));
        public static void Assert(bool condition) { if (!condition) Sink(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Sink(LogType.Assert, Text(message)); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void Break() { }
    }
}
