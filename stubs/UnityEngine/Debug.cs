// Stand-in for UnityEngine.Debug: writes to standard output and raises Application's log events.
using System;

namespace UnityEngine {
    public static class Debug {
        // false in the release build that the start runs; a test may switch dev mode on
        public static bool isDebugBuild { get; set; }

        static void Write(LogType type, object message, string stackTrace) {
            var text = message == null ? "Null" : message.ToString();
            System.Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text);
            if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace)) {
                System.Console.Out.WriteLine(stackTrace);
            }
            Application.RaiseLog(text, stackTrace ?? Environment.StackTrace, type);
        }

        public static void Log(object message) {
            Write(LogType.Log, message, null);
        }

        public static void LogWarning(object message) {
            Write(LogType.Warning, message, null);
        }

        public static void LogError(object message) {
            Write(LogType.Error, message, null);
        }

        public static void LogException(Exception exception) {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }
    }
}
