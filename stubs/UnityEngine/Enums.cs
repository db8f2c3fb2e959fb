// Stand-in for UnityEngine's enums, with Unity's numeric values.
namespace UnityEngine {
    public enum LogType {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    /// <summary>
    /// Only five of Unity's platforms, at Unity's own values.
    /// </summary>
    public enum RuntimePlatform {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum KeyCode {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        BackQuote = 96,
        V = 118
    }
}
