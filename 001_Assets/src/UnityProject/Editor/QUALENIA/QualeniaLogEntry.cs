/*
 * One log entry: its message, its Unity LogType and its stack trace.
 */
using UnityEngine;

namespace com.belvaro {
    public class QualeniaLogEntry {
        public string Message { get; set; }
        public LogType LogType { get; set; }
        public string StackTrace { get; set; }
    }
}
