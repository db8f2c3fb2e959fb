// Stand-in for UnityException and StackTraceUtility.
using System;

namespace UnityEngine {
    public class UnityException : Exception {
        public UnityException(string message) : base(message) {
        }
    }

    public static class StackTraceUtility {
        public static string ExtractStackTrace() {
            // In .NET format, not Unity's.
            return Environment.StackTrace;
        }
    }
}
