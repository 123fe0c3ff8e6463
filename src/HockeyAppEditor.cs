using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// This is base class for HockeyAppsSupport in Unity.
/// This links with HockeyApp in UnityEditor.
/// </summary>

public class HockeyAppEditor : MonoBehaviour
{
    public bool exceptionLogging = false;
    public bool autoUpload = false;

    public string appID = "your-hockey-app-id";

    public string serverURL = "your-custom-server-url";
    public bool updateManager = false;

    /// <summary>
    /// Raises the enable event. 
    /// If exception logging is enabled this will listen on unity log callback event.
    /// </summary>
    void OnEnable()
    {
        // OnDisable checks the same flag. Changing it while the component is enabled leaves the
        // subscribe and unsubscribe calls unpaired.
        if (exceptionLogging)
        {
            AppDomain.CurrentDomain.UnhandledException += OnHandleUnresolvedException;
            Application.logMessageReceived += OnHandleLogCallback;
        }
    }

    void OnDisable()
    {
        if (exceptionLogging)
        {
            AppDomain.CurrentDomain.UnhandledException -= OnHandleUnresolvedException;
            Application.logMessageReceived -= OnHandleLogCallback;
        }
    }

    protected virtual void WriteLogToDisk(string logString, string stackTrace)
    {
    }

    protected virtual List<string> GetLogHeaders()
    {
        return new List<string>();
    }

    protected virtual WWWForm CreateForm(string log)
    {
        return new WWWForm();
    }

    protected virtual void HandleException(string logString, string stackTrace, LogType type)
    {
    }

    /// <summary>
    /// Save the crash into a file filled with logs.
    /// </summary>
    /// <param name="logString">Log message.</param>
    /// <param name="stackTrace">Log's stack trace</param>
    /// <param name="type">Log type</param>
    public void OnHandleLogCallback(string logString, string stackTrace, LogType type)
    {
        // Warnings and plain logs are not reported.
        if (type == LogType.Exception || type == LogType.Assert || type == LogType.Error)
        {
            HandleException(logString, stackTrace, type);
        }
    }

    /// <summary>
    /// Calls <c>OnHandleException()</c>, if the exception is not null.
    /// </summary>
    /// <param name="sender">Object</param>
    /// <param name="args">Arguments</param>
    public void OnHandleUnresolvedException(object sender, UnhandledExceptionEventArgs args)
    {
        if (args == null || args.ExceptionObject == null)
        {
            return;
        }

        // Non-Exception objects are dropped. Source, not Message, is passed as the log string.
        if (args.ExceptionObject is Exception)
        {
            Exception exception = (Exception)args.ExceptionObject;
            HandleException(exception.Source, exception.StackTrace, LogType.Exception);
        }
    }
}
