using UnityEngine;
using System;

public class Debug : MonoBehaviour {

	static Action foregroundAction = null;

	public static event Action<string, string, LogType> onCrash {
		add {
			HockeyApp.onCrash += value;
		}
		remove {
			HockeyApp.onCrash -= value;
		}
	}
	public static event Action<string, string> onErrorLog;
	public static event Action<string, string> onWarningLog;
	
	static object lockAction = new object();

	public void Start() {
		HockeyApp.Create();
	}

	public void Update() {
		lock(lockAction) {
			if(foregroundAction != null) {
				foregroundAction();
				foregroundAction = null;
			}
		}
	}
	
	public static bool isDebugBuild {
		get {
			return UnityEngine.Debug.isDebugBuild;
		}
	}

	public static void Log(object message) {
		Log("" + message, null);
	}
	
	public static void Log(string format, params object[] args) {
		string message = MakeMessage(format, args);

		#if UNITY_EDITOR || UNITY_WEBPLAYER
		UnityEngine.Debug.Log(message);
		#endif
	}
	
	public static void LogWarning(object message) {
		LogWarning("" + message, null);
	}
	
	public static void LogWarning(string format, params object[] args) {
		string message = MakeMessage(format, args);

		var st = new System.Diagnostics.StackTrace(true);
		string trace = st.ToString();

		AddForegroundAction(() => {
			if(onWarningLog != null) {
				onWarningLog(message, trace);
			}
		});
	
		#if UNITY_EDITOR || UNITY_WEBPLAYER
		UnityEngine.Debug.LogWarning(message);		
		#endif
	}
	
	public static void LogError(object message) {
		LogError("" + message, null);
	}
	
	public static void LogError(string format, params object[] args) {
		string message = MakeMessage(format, args);

		var st = new System.Diagnostics.StackTrace(true);
		string trace = st.ToString();

		AddForegroundAction(() => {
			if(onErrorLog != null) {
				onErrorLog(message, trace);
			}
		});

		#if UNITY_EDITOR || UNITY_WEBPLAYER
		UnityEngine.Debug.LogError(message);
		#endif
	}
	
	public static void LogException(Exception exception, UnityEngine.Object context = null) {
		UnityEngine.Debug.LogException(exception, context);
	}

	static string MakeMessage(string format, params object[] args) {
		if(args == null || args.Length == 0) {
			return format;
		}
		return string.Format(format, args);
	}

	static void AddForegroundAction(Action action) {
		lock(lockAction) {
			foregroundAction += action;
		}
	}
	
}
