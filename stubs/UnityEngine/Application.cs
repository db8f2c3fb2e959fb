// Stand-in for UnityEngine.Application. The data folder is one setting: the environment variable GAME_DATA_PATH.
using System;
using System.IO;

namespace UnityEngine {
    public static class Application {
        public const string DataPathSetting = "GAME_DATA_PATH";

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        public static string persistentDataPath {
            get {
                var path = Environment.GetEnvironmentVariable(DataPathSetting);
                if (string.IsNullOrEmpty(path)) {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isEditor {
            get { return false; }
        }

        public static bool isPlaying {
            get { return true; }
        }

        /// <summary>
        /// A fixed version, where Unity gives the one set for the build.
        /// </summary>
        public static string version {
            get { return "1.0.0"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        // whether a scene of this name is in the build (the start registered it)
        public static bool CanStreamedLevelBeLoaded(string levelName) {
            return Engine.SceneNames.Contains(levelName);
        }

        public static void Quit() {
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url) {
            System.Console.Out.WriteLine("OpenURL: " + url);
        }

        [ThreadStatic] static bool raisingLog;

        // as Unity's, a handler that logs is not called again for its own message
        internal static void RaiseLog(string message, string stackTrace, LogType type) {
            if (raisingLog) { return; }
            raisingLog = true;
            try {
                // Both events fire on the thread that logs, whereas Unity raises
                // logMessageReceived only for messages from the main thread.
                logMessageReceived?.Invoke(message, stackTrace, type);
                logMessageReceivedThreaded?.Invoke(message, stackTrace, type);
            } finally {
                raisingLog = false;
            }
        }
    }
}
