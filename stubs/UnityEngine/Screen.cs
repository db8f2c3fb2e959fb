// Stand-in for UnityEngine.Screen: a 1920x1080 full screen at first, the whole of it safe; SetResolution
// changes it at once and, as Unity's player, keeps it in the player prefs for the next start.
namespace UnityEngine {
    public struct Resolution {
        public int width { get; set; }
        public int height { get; set; }

        public override string ToString() {
            return width + " x " + height;
        }
    }

    public static class Screen {
        const int DefaultWidth = 1920;
        const int DefaultHeight = 1080;
        const string WidthKey = "Screenmanager Resolution Width";
        const string HeightKey = "Screenmanager Resolution Height";
        const string FullScreenKey = "Screenmanager Fullscreen mode";

        static readonly Resolution[] modes = {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1280, height = 800 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 }
        };

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }

        static Screen() {
            Reset();
        }

        // a desktop monitor's
        public static float dpi {
            get { return 96f; }
        }

        // the modes the display offers, smallest first
        public static Resolution[] resolutions {
            get { return (Resolution[])modes.Clone(); }
        }

        public static Rect safeArea {
            get { return new Rect(0, 0, width, height); }
        }

        public static void SetResolution(int width, int height, bool fullscreen) {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            PlayerPrefs.SetInt(WidthKey, width);
            PlayerPrefs.SetInt(HeightKey, height);
            PlayerPrefs.SetInt(FullScreenKey, fullscreen ? 1 : 0);
        }

        // a new start: the mode kept last, or the default
        internal static void Reset() {
            width = PlayerPrefs.GetInt(WidthKey, DefaultWidth);
            height = PlayerPrefs.GetInt(HeightKey, DefaultHeight);
            fullScreen = PlayerPrefs.GetInt(FullScreenKey, 1) != 0;
        }
    }
}
