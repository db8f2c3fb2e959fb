/*
 * A static logging front that routes every message by platform. In the editor a message goes to
 * QualeniaLog.DebugLog; elsewhere it goes to the LogEntryAdded event together with the current
 * stack trace. GetLog makes a prefixed QualeniaLog, and the format overloads run string.Format
 * before routing.
 */
using System;
using UnityEngine;

namespace com.belvaro {
    public static class QualeniaLogger {
        public delegate void LogEntryHandler(string message, string stackTrace, LogType logType);

        // every entry, for whoever shows the log (the console)
        public static event LogEntryHandler LogEntryAdded;

        public static QualeniaLog GetLog(string prefix) {
            return new QualeniaLog(prefix);
        }

        public static void OnLogEvent(string message, string stackTrace, LogType logType) {
            // The handler is copied to a local before the null check, so a subscriber leaving
            // between the check and the call cannot cause a call on null.
            var handler = LogEntryAdded;
            if (handler != null) {
                handler(message, stackTrace, logType);
            }
        }

        static void Write(string message, LogType logType) {
            if (Application.isEditor) {
                QualeniaLog.DebugLog(message, logType);
            }
            else {
                // Environment.StackTrace is taken here, so it also holds the frames of Write and
                // of the Log method that called it.
                OnLogEvent(message, Environment.StackTrace, logType);
            }
        }

        public static void Log(string message) {
            Write(message, LogType.Log);
        }

        /// <summary>
        /// string.Format throws FormatException when the format refers to more arguments than args
        /// holds.
        /// </summary>
        public static void Log(string format, params object[] args) {
            Write(string.Format(format, args), LogType.Log);
        }

        public static void LogWarning(string message) {
            Write(message, LogType.Warning);
        }

        public static void LogWarning(string format, params object[] args) {
            Write(string.Format(format, args), LogType.Warning);
        }

        public static void LogError(string message) {
            Write(message, LogType.Error);
        }

        public static void LogException(Exception ex) {
            Write(ex.ToString(), LogType.Exception);
        }
    }
}
