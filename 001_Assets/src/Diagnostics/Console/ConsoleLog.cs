/*
 * An in-game log console. SetupLogging registers a static threaded log callback that queues
 * messages into threadLogs under a lock. A coroutine started in Start drains that queue every half
 * second on the main thread and feeds HandleLogItem, which keeps allLogs and textBuffer in step
 * and shows the buffer's tail while the canvas is active. The input key toggles the canvas, typed
 * input is forwarded to every ConsoleInput component in the scene, and GetReport exposes the kept
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using qualenia.cardsystem;

namespace qualenia.diag {
    class LogItem {
        public LogItem(string message, string stackTrace, LogType logType) {
            this.Message = message;
            this.StackTrace = stackTrace;
            this.LogType = logType;
        }

        public string Message { get; private set; }

        public string StackTrace { get; private set; }

        public LogType LogType { get; private set; }
    }

    public class Console : MonoBehaviour, IDiagnostic {
        // associated prefab for bug reporting
        public BugReporter bugReporterPrefab;

        public Color defaultColor = Color.white;
        public Color errorColor = Color.red;
        public Color warnColor = Color.yellow;
        public int maxLines = 500;
        public KeyCode inputKey;

        public GameObject canvasRoot;
        public Text text;
        public InputField input;
        public ScrollRect scrollRect;

        /// <summary>
        /// allLogs and textBuffer must stay in step: the buffer is the concatenation of
        /// FormatLogItem for each entry of allLogs, in order, and the trimming loop in
        /// HandleLogItem relies on that.
        /// </summary>
        List<LogItem> allLogs;
        StringBuilder textBuffer;
        private const int MaxUnityTextDisplaySize = 10000;

        void Start() {
            SetupLogging();
            allLogs = new List<LogItem>();
            textBuffer = new StringBuilder();
            StartCoroutine(ProcessThreadLogs());
        }

        IEnumerator ProcessThreadLogs() {
            while (true) {

                IEnumerable<LogItem> toprocess = FetchLogs();
                if (toprocess != null) {
                    foreach (var log in toprocess) {
                        HandleLogItem(log);
                    }
                }
                // Messages therefore reach the console up to half a second after they are logged.
                yield return new WaitForSeconds(0.5f);
            }
        }


        IEnumerator ScrollToEnd() {
            yield return 0;
            scrollRect.verticalNormalizedPosition = 0;
        }

        static List<LogItem> threadLogs;

        /// <summary>
        /// Produces RRGGBBAA hex for a rich-text color tag, e.g. Color.red gives "FF0000FF"; the
        /// result is always eight characters.
        /// </summary>
        string ColorToHex(Color32 color) {
            return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + color.a.ToString("X2");
        }

        Color GetLogColor(LogType logType) {
            switch (logType) {
                case LogType.Warning: return warnColor;
                case LogType.Exception:
                case LogType.Error:
                    return errorColor;
                default: return defaultColor;
            }
        }

        /// <summary>
        /// Wraps the message in a color tag and, for exceptions only, appends the stack trace
        /// between "Stack:" and "===" lines; each item ends with a newline.
        /// </summary>
        string FormatLogItem(LogItem log) {
            var color = GetLogColor(log.LogType);
            return string.Format("<color=#{0}>{1}{2}</color>\n", ColorToHex(color), log.Message, log.LogType == LogType.Exception ? "\nStack:\n" + log.StackTrace + "\n===" : string.Empty);
        }

        void HandleLogItem(LogItem log) {

            allLogs.Add(log);

            var item = FormatLogItem(log);
            textBuffer.Append(item);


            
            // Drops the oldest entries once over maxLines by removing the oldest item's formatted
            // length from the front of the buffer. That length equals what was appended, because
            // LogItem is immutable and the hex color is fixed-width. With maxLines 500, the 501st
            // entry removes entry 0.
            while (allLogs.Count > maxLines) {
                textBuffer.Remove(0, FormatLogItem(allLogs[0]).Length);
                allLogs.RemoveAt(0);
            }

            // Text is refreshed only while visible. With a 12000-character buffer this shows
            // characters 2000 to 11999; with 300 characters it shows all of them.
            if (canvasRoot.activeSelf) {
                text.text = textBuffer.ToString(
                    Mathf.Max(0,textBuffer.Length - MaxUnityTextDisplaySize), 
                    Mathf.Min(MaxUnityTextDisplaySize,textBuffer.Length));
            }
            if (canvasRoot.activeSelf)
                StartCoroutine(ScrollToEnd());

        }

        public void ToggleConsole() {
            // When the canvas becomes visible, the text is rebuilt from the buffer because
            // HandleLogItem skips updates while it is hidden.
            canvasRoot.SetActive(!canvasRoot.activeSelf);
            if (canvasRoot.activeSelf) {
                 text.text = textBuffer.ToString(
                    Mathf.Max(0,textBuffer.Length - MaxUnityTextDisplaySize), 
                    Mathf.Min(MaxUnityTextDisplaySize,textBuffer.Length));

                try {
                    this.input.Select();
                } catch (Exception) {
                    // nop
                }
                scrollRect.verticalNormalizedPosition = 0f; // Scroll to end
            }
        }

        private void Update() {
            if (Input.GetKeyDown(inputKey))
                ToggleConsole();
        }

        public void ConsoleInput(string text) {
            if (text.Trim().Length == 0) return;

            // Ignores input starting with the toggle key's character; KeyCode values of printable
            // keys equal their character codes, e.g. KeyCode.BackQuote is 96, '`'.
            if (text.ToCharArray()[0] == (int) inputKey) return;
        
            Debug.Log("Input " + text);
            input.text = string.Empty;

            var consoleInputs = GameObject.FindObjectsOfType<ConsoleInput>();
            foreach (var i in consoleInputs) {
                i.OnConsoleInput(text);
            }
        }

        public DiagnosticReport GetReport() {
            // One string per kept entry, prefixed with its LogType and ": " except for Assert,
            // plus the stack trace for exceptions; no color tags.
            return new DiagnosticReport("ConsoleLog", allLogs.Select(log => {
                return string.Format("{0}{1}{2}", 
                    log.LogType != LogType.Assert? log.LogType.ToString() + ": " : string.Empty,
                    log.Message, 
                    log.LogType == LogType.Exception ? "\nStack:\n" + log.StackTrace + "\n===" : string.Empty);
            }).ToArray());
        }

        /// <summary>
        /// Copies and clears the queue while holding the lock so the callback is blocked only
        /// briefly; returns null when nothing is queued.
        /// </summary>
        static IEnumerable<LogItem> FetchLogs() {
            IEnumerable<LogItem> result = null;
            lock(threadLogs) {
                if (threadLogs.Count > 0) {
                    result = new List<LogItem>(threadLogs);
                    threadLogs.Clear();
                }

            }

            return result;
        }

        public static void SetupLogging() {
            // The null check means the callback is added at most once, so any number of Console
            // instances can call this from Start.
            if (threadLogs == null) {
                threadLogs = new List<LogItem>();
                Application.logMessageReceivedThreaded += Application_logMessageReceivedThreaded;
            }
        }

        /// <summary>
        /// May run on threads other than the main one, so it only queues the item and leaves UI
        /// work to HandleLogItem.
        /// </summary>
        static void Application_logMessageReceivedThreaded(string message, string stackTrace, LogType type) {
            lock(threadLogs) {
                threadLogs.Add(new LogItem(message, stackTrace, type));
            }
        }

        public void ShowBugReporter() {
            if (bugReporterPrefab == null) {
                Debug.LogError("BugReporter is not provided");
                return;
            }
            
            ToggleConsole();

            Instantiate(bugReporterPrefab);
        }

    }

}
