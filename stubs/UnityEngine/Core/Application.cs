// Stand-in for UnityEngine.Application: the data folder comes from a setting (UNITY_DATA_PATH, or a folder under the temp dir).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Japanese = 22, English = 10, Unknown = 42 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        static string dataFolder;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>The folder behind persistentDataPath and PlayerPrefs; set by the host, else UNITY_DATA_PATH, else a temp folder.</summary>
        public static string DataFolder
        {
            get
            {
                if (dataFolder == null)
                    dataFolder = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "unity-player-data");
                Directory.CreateDirectory(dataFolder);
                return dataFolder;
            }
            set { dataFolder = value; PlayerPrefs.Reload(); }
        }

        public static string persistentDataPath { get { var p = Path.Combine(DataFolder, "persistent"); Directory.CreateDirectory(p); return p; } }
        public static string temporaryCachePath { get { var p = Path.Combine(DataFolder, "cache"); Directory.CreateDirectory(p); return p; } }
        public static string dataPath { get { return Path.Combine(DataFolder, "data"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0";
        public static string bundleIdentifier { get; set; } = "com.example.game";
        public static string identifier { get { return bundleIdentifier; } }
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static string productName { get; set; } = "game";
        public static string companyName { get; set; } = "";
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        /// <summary>Set by Quit; the host stops running frames when it is set.</summary>
        public static bool isQuitting { get; internal set; }
        public static void Quit() { isQuitting = true; Debug.Log("Application.Quit"); }
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
        public static void CaptureScreenshot(string filename) { }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived; if (h != null) h(condition, stackTrace, type);
            var t = logMessageReceivedThreaded; if (t != null) t(condition, stackTrace, type);
        }
    }
}
