// Stand-in for UnityEngine.Application: the data folder comes from a setting (UNITY_DATA_PATH, or a folder under the temp dir).
using System;
using System.IO;

namespace UnityEngine
{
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
        public static string dataPath { get { return Path.Combine(DataFolder, "data"); } }
        public static string version { get; set; } = "1.0";
        public static int targetFrameRate { get; set; } = 30;

        /// <summary>Set by Quit; the host stops running frames when it is set.</summary>
        public static bool isQuitting { get; internal set; }
        public static void Quit() { isQuitting = true; Debug.Log("Application.Quit"); }
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived; if (h != null) h(condition, stackTrace, type);
            var t = logMessageReceivedThreaded; if (t != null) t(condition, stackTrace, type);
        }
    }
}
