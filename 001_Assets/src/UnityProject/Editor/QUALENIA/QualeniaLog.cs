/*
 * Prefixed logger that writes to the Unity console in the editor, to QualeniaLogger.OnLogEvent on
 * the main thread outside the editor, and to a QualeniaThreadedLogger component from other
 * threads. InitLogger must run once on the main thread first: it records the main thread id,
 * enables logging only in debug builds or the editor, and creates the persistent logger
 * GameObject. Before that, mainThreadId is -1 and logging is enabled, so every call takes the
 * other-thread path and is dropped while no threaded logger exists.
 */
using System;
using System.Xml.XPath;
using UnityEngine;
using System.Threading;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace com.belvaro {
    public class QualeniaLog {
        string mPrefix = string.Empty;
        /// <summary>
        /// Set by InitLogger; LogExt compares against it to choose the direct or the threaded path.
        /// </summary>
        static int mainThreadId = -1;
        static bool mLogEnabled = true;
        static QualeniaThreadedLogger GlobalThreadedLogger;

        public QualeniaLog(string prefix = "") {
            if (prefix.Length == 0) {
                // An empty prefix adds nothing; otherwise messages start with "[prefix] ".
                mPrefix = prefix;
            }
            else {
                mPrefix = "[" + prefix + "] ";
            }

        }

        private static bool CheckDevBuild {
            get {
                if (UnityEngine.Debug.isDebugBuild) {
                    return true;
                }
                if (Application.isEditor) { return true; }
                return false;
            }
        }

        // must call on main thread
        public static void InitLogger() {
            // Repeat calls do nothing once the threaded logger exists.
            if (GlobalThreadedLogger == null) {
                mLogEnabled = CheckDevBuild;
                mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
                var go = new GameObject("QualeniaThreadedLogger");
                // DontDestroyOnLoad keeps the logger component alive across scene loads.
                GameObject.DontDestroyOnLoad(go);
                GlobalThreadedLogger = go.AddComponent<QualeniaThreadedLogger>();
                QualeniaLogger.Log("QUALENIALogger initialized enabled=" + mLogEnabled + " mainThreadId=" + mainThreadId);
            }
        }

        public static void DebugLog(string msg, LogType logType) {
            switch (logType) {
                case LogType.Log:
                    UnityEngine.Debug.Log(msg);
                    break;
                case LogType.Warning:
                    UnityEngine.Debug.LogWarning(msg);
                    break;
                case LogType.Exception:
                case LogType.Error:
                    UnityEngine.Debug.LogError(msg);
                    break;
                // Assert and any other log type are ignored.
                default:
                    break;
            }
        }

        void LogExt(string inmsg, LogType logType) {
            if (!mLogEnabled) { return; }
            string msg = mPrefix + inmsg;
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == mainThreadId) {
                if (Application.isEditor) {
                    DebugLog(msg, logType);
                }
                else {
                    QualeniaLogger.OnLogEvent(msg, Environment.StackTrace, logType);
                }
            }
            else {
                if (GlobalThreadedLogger != null) {
                    // Off the main thread the entry, with the current stack trace, goes to the
                    // component instead of the console.
                    GlobalThreadedLogger.LogEntry(new QualeniaLogEntry() { Message = msg, LogType = logType, StackTrace = Environment.StackTrace, });
                }
            }
        }

        public void Log(string msg) {
            if (mLogEnabled) LogExt(msg, LogType.Log);
        }
        public void LogWarning(string msg) {
            if (mLogEnabled) LogExt(msg, LogType.Warning);
        }
        public void LogException(System.Exception ex) {
            if (mLogEnabled) {
                // Message and stack trace are logged as two separate entries.
                LogExt(ex.Message, LogType.Exception);
                LogExt(ex.StackTrace, LogType.Exception);
            }
        }
        public void Log(String msg, params object[] args) {
            // string.Format runs even when logging is disabled, and throws FormatException if
            // placeholders and args don't match.
            Log(string.Format(msg, args));
        }
        public void LogWarning(String msg, params object[] args) {
            LogWarning(string.Format(msg, args));
        }
        public void LogError(string msg) {
            if (mLogEnabled) { LogExt(msg, LogType.Error); }
        }
    }
}
