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

        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Sink(LogType.Log, Text(message));
        public static void LogWarning(object message) => Sink(LogType.Warning, Text(message));
        public static void LogError(object message) => Sink(LogType.Error, Text(message));
        public static void LogException(Exception exception) => Sink(LogType.Exception, exception.ToString());
    }
}
