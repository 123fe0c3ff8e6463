// Stand-in for the HockeyApp Android crash-reporting component: writes error logs to persistentDataPath/logs; nothing is uploaded (no network here).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class HockeyAppAndroid : MonoBehaviour
{
    public string appID;
    public string packageID;
    public string serverURL;
    public string secret;
    public bool exceptionLogging;
    public bool autoUploadCrashes;
    public bool updateAlert;

    public static string LogFolder { get { return Path.Combine(Application.persistentDataPath, "logs"); } }

    void OnEnable()
    {
        if (exceptionLogging) Application.logMessageReceived += OnHandleLogCallback;
    }

    void OnDisable()
    {
        if (exceptionLogging) Application.logMessageReceived -= OnHandleLogCallback;
    }

    public void OnHandleLogCallback(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Assert || type == LogType.Error)
            HandleException(logString, stackTrace, type);
    }

    protected virtual void HandleException(string logString, string stackTrace, LogType type)
    {
        WriteLogToDisk(logString, stackTrace);
    }

    protected virtual List<string> GetLogHeaders()
    {
        return new List<string>
        {
            "Package: " + packageID,
            "Version: " + Application.version,
            "Date: " + DateTime.UtcNow.ToString("ddd MMM dd HH:mm:ss 'UTC' yyyy"),
        };
    }

    /// <summary>The upload form for one log; uploads are off here, so only the callers' fields go in.</summary>
    protected virtual WWWForm CreateForm(string log)
    {
        return new WWWForm();
    }

    /// <summary>Writes the headers, the message and the stack trace to a new file under persistentDataPath/logs.</summary>
    protected virtual void WriteLogToDisk(string logString, string stackTrace)
    {
        Directory.CreateDirectory(LogFolder);
        var file = Path.Combine(LogFolder, "LogFile_" + DateTime.Now.ToString("yyyy-MM-dd-HH_mm_ss_fff") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".log");
        var lines = new List<string>(GetLogHeaders());
        lines.Add("");
        lines.Add(logString != null ? logString.Replace("\n", " ") : "");
        if (!string.IsNullOrEmpty(stackTrace)) lines.Add(stackTrace);
        File.WriteAllLines(file, lines);
    }
}
