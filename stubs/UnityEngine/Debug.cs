// Stand-in for the engine's log: writes each message to the console (the host's output) and hands
// it to whoever listens (the tests).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        internal static event Action<LogType, string> Logged;

        static void Write(LogType type, string message)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            Logged?.Invoke(type, message);
        }

        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        /// <summary>
        /// This stub ignores the context, while Unity uses it to link the message to that object in
        /// the Console.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.ToString());
    }
}
