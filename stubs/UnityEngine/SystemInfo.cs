// Stand-in for UnityEngine.SystemInfo: what the machine says about itself.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine {
    public static class SystemInfo {
        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " PC"; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }
}
