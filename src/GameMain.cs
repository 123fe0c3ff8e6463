/*
 * Drives the app's main loop and a soft restart. Unity's Start, Update and OnApplicationPause
 * forward to abstract hooks that a subclass supplies. Restart only records a request in
 * restartingState; the next Update turns it into the RestartNow iterator and advances that
 * iterator once per frame, skipping OnUpdate until scene 0 is reloaded. CheckRestart reserves a
 * restart after a long gap between user interactions, and RestartForServerRequest allows one
 * server-driven restart until RequestRestartingIsOK resets its static guard.
 */
using Jalsato.Ville;
using Jalsato.Service.Noraneco;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class GameMain : MonoBehaviour
{
    public const string MAIN_DATABASE_ENGINE = "Dictionary";
    public const string PRESENTATION_DATABASE_ENGINE = "Dictionary";
    public const string LOGIN = "Login";

    public static bool IsQuit = false;
    
	/// <summary>
	/// Static, so the guard outlives this instance and the scene reload; only RequestRestartingIsOK
	/// clears it.
	/// </summary>
	private static bool isRestertedForServerRequest = false;
    private static bool isMaintenance = false;
    protected int rebootIntervalSec;
    protected float lastUserInteractedTime;
    /// <summary>
    /// Goes from NONE to a RESERVED state in Restart, to RESTARTING on the first step of
    /// RestartNow, and to FINISH_RESTART on its last.
    /// </summary>
    protected RESTARTING_STATE restartingState = RESTARTING_STATE.NONE;
    protected bool inPause;
    protected enum RESTARTING_STATE
    {
        NONE,
        RESERVED,
        RESERVED_WITH_CACHE_CLEAR,
        RESTARTING,
        FINISH_RESTART
    }

    protected GameMain()
    {
    }

    protected abstract void OnStart();
    protected abstract void OnPause();
    protected abstract void OnResume();
    protected abstract void OnUpdate();
    protected abstract void OnRestart();

    public virtual void OnApplicationQuit() {
    	IsQuit = true;
    }

    public int ShopCheckInterval { get; set; }

    private int userId;
    public int UserId {
        get { return userId; }
        set {
            userId = value;
            // Also written through HockeyApp.playerId, which sets and saves PlayerPrefs on every
            // assignment.
            HockeyApp.playerId = userId;
        }
    }

    public void RestartForServerRequest()
    {
        if (isRestertedForServerRequest) return;
        isRestertedForServerRequest = true;
        Restart(false);
    }
    
    public void RequestRestartingIsOK()
    {
    	isRestertedForServerRequest = false;
    }

    public bool IsRestertedForServerRequest
    {
        get { return isRestertedForServerRequest; }
    }

    private string serverURL;
    public string ServerURL
    {
        get { return serverURL; }
        set
        {
            serverURL = value;
        }
    }

    public int RebootInterval
    {
        set
        {
            rebootIntervalSec = value;
        }
    }

    private void Start()
    {
        // Expects a scene object named Utilities, and hooks the crash handler before the
        // subclass's OnStart runs.
        GameObject util = GameObject.Find("Utilities");
        util.AddComponent<Debug>();
        Debug.onCrash += OnCrash;
        OnStart();
    }

    private IEnumerator restarter;
    private void Update()
    {
        // While FINISH_RESTART holds, Update only drops the iterator and does not call OnUpdate.
        if (restartingState == RESTARTING_STATE.FINISH_RESTART)
        {
            restarter = null;
        }
        else if (restartingState == RESTARTING_STATE.RESTARTING)
        {
            if (restarter != null)
            {
                restarter.MoveNext();
            }
        }
        else if (restartingState == RESTARTING_STATE.RESERVED || restartingState == RESTARTING_STATE.RESERVED_WITH_CACHE_CLEAR)
        {
            // The first MoveNext runs synchronously up to the first yield, so OnRestart and the
            // asset restart begin in the same frame the reservation is seen.
            restarter = RestartNow();
            restarter.MoveNext();
        }
        else
        {
            OnUpdate();
        }
    }

    private void OnApplicationPause(bool pIsPause)
    {
        // Set before the hooks run so that OnPause and OnResume can read it.
        inPause = pIsPause;
        if (pIsPause)
            Pause();
        else
            Resume();
    }

    private void Pause()
    {
        OnPause();
    }

    private void Resume()
    {
        OnResume();
    }

    protected void CheckRestart()
    {
        var time = Time.realtimeSinceStartup;
        // Example: rebootIntervalSec 600, last interaction at 100 s, now 750 s gives 650 > 600, so
        // a restart is reserved; the timestamp is updated either way.
        if (time - lastUserInteractedTime > rebootIntervalSec)
        {
            Restart();
        }

        lastUserInteractedTime = time;
    }
    
    public void Restart(bool shouldClearCache = false)
    {
        // A request during RESTARTING is dropped; otherwise a later call replaces an earlier
        // reservation, so the last cache-clear flag wins.
        if (restartingState != RESTARTING_STATE.RESTARTING)
        {
            Debug.onCrash -= OnCrash;
            restartingState = shouldClearCache ? RESTARTING_STATE.RESERVED_WITH_CACHE_CLEAR : RESTARTING_STATE.RESERVED;
        }
    }

    private IEnumerator RestartNow()
    {
        // Read before the next line overwrites the state, because the flag exists only in the
        // reservation state.
        bool shouldClearCache = restartingState == RESTARTING_STATE.RESERVED_WITH_CACHE_CLEAR;
        
        restartingState = RESTARTING_STATE.RESTARTING;
        GL.Clear(true, true, Color.black);
        OnRestart();

        //すべてのアセットがUnloadされた後にSceneの切り替えを行う必要があるため
        if (shouldClearCache)
        {
            while (true)
            {
                if (AssetLoader.TryRestart())
                {
                    break;
                }
                yield return null;
            }
            yield return null;

        }
        else
        {
            AssetLoader.Restart();
        }

        GC.Collect();

        float waitUntil = Time.unscaledTime + 1f;
        // Waits at least one second of unscaled time; started at 10.0 s, it yields every frame
        // until 11.0 s.
        while (Time.unscaledTime < waitUntil)
        {
            yield return null;
        }
        
        AsyncOperation unloadOperation = Resources.UnloadUnusedAssets();
        while (!unloadOperation.isDone)
        {
            yield return null;
        }
        if (shouldClearCache)
        {
            // Cleared only after the unused-asset unload has finished and before scene 0 is
            // loaded.
            ClientCache.Clear();
        }
        
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        SceneManager.LoadScene(0);

        restartingState = RESTARTING_STATE.FINISH_RESTART;
    }

    protected virtual void OnCrash(string logString, string stackTrace, LogType type)
    {
    }
}
