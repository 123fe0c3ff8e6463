/*
 * Builds and configures the Android crash-reporting component. It adds the persisted player id to
 * each log header list and upload form, and after the base handling it raises every handled
 * exception again through the static onCrash event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is the Native Wrapper for HockeyApp in android
/// </summary>
public class HockeyApp : HockeyAppAndroid
{
    public HockeyApp() : base()
    {
    }

    public static HockeyApp Create()
    {
        GameObject obj = new GameObject();
        // The object stays inactive while fields are set, so the component's Awake and OnEnable,
        // deferred until SetActive(true), see the final configuration.
        obj.SetActive(false);
        HockeyApp ha = obj.AddComponent<HockeyApp>();
        obj.name = "HockeyAppUnityAndroid";
        ha.secret = "YOUR_HOCKEYAPP_SECRET";
        ha.packageID = "com.example.game";
        ha.appID = "YOUR_HOCKEYAPP_APP_ID";
        ha.serverURL = string.Empty;
        ha.exceptionLogging = true;
        ha.autoUploadCrashes = true;
        ha.updateAlert = false;
        obj.SetActive(true);

        return ha;
    }

    static public event System.Action<string, string, LogType> onCrash;

    const string PLAYER_ID = "HockeyPlayerId";

    static public int playerId {
        // Returns 0 when no id has been saved yet.
        get { return PlayerPrefs.GetInt(PLAYER_ID); }
        set {
            PlayerPrefs.SetInt(PLAYER_ID, value);
            PlayerPrefs.Save();
        }
    }

    protected override List<string> GetLogHeaders()
    {
        List<string> r = base.GetLogHeaders();

        r.Add("UserID: " + playerId);

        return r;
    }

    protected override WWWForm CreateForm(string log)
    {
        try
        {
            WWWForm r = base.CreateForm(log);
            r.AddField("userID", playerId);
            return r;
        }
        catch (Exception ex)
        {
            Debug.LogWarning("failed to create form. " + ex);
            // On failure the upload gets an empty form, so that log's fields are lost and only a
            // warning is logged.
            return new WWWForm();
        }
    }

    protected override void HandleException(string logString, string stackTrace, LogType type)
    {
        base.HandleException(logString, stackTrace, type);
        if (onCrash != null)
            onCrash(logString, stackTrace, type);
    }

    public void WriteLog(string log, string stackTrace)
    {
        WriteLogToDisk(log, stackTrace);
    }
}
