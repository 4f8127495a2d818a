// Stand-in for the Unity engine: Debug.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Debug
    {
        /// <summary>
        /// Unity has no such event on Debug; its log callbacks are on Application, such as
        /// logMessageReceived.
        /// </summary>
        public static event Action<LogType, string> onLog;
        static void Write(LogType type, string message)
        {
            Console.Error.WriteLine("[" + type + "] " + message);
            var h = onLog; if (h != null) h(type, message);
        }
        public static void Log(object message) { Write(LogType.Log, message?.ToString()); }
        public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString()); }
        public static void LogError(object message) { Write(LogType.Error, message?.ToString()); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception?.ToString()); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
    }
}
