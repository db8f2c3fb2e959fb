/*
 * Entries are queued in a ConcurrentQueue from any thread. Each frame, Update on Unity's main
 * thread drains them and routes them as QualeniaLogger does, but with each entry's own stack
 * trace.
 */
using System.Collections.Concurrent;
using UnityEngine;

namespace com.belvaro {
    // Collects log entries from other threads and hands them on from the main thread.
    public class QualeniaThreadedLogger : MonoBehaviour {
        readonly ConcurrentQueue<QualeniaLogEntry> mEntries = new ConcurrentQueue<QualeniaLogEntry>();

        public void LogEntry(QualeniaLogEntry entry) {
            mEntries.Enqueue(entry);
        }

        void Update() {
            QualeniaLogEntry entry;
            // Runs until the queue is empty, so entries added while the loop runs are also handled
            // this frame.
            while (mEntries.TryDequeue(out entry)) {
                if (Application.isEditor) {
                    QualeniaLog.DebugLog(entry.Message, entry.LogType);
                }
                else {
                    QualeniaLogger.OnLogEvent(entry.Message, entry.StackTrace, entry.LogType);
                }
            }
        }
    }
}
