// Stand-in for the platform's keyword-filter kit (GGLK): sign-in succeeds; Filter checks the text against KeywordFilter.NgWords.
using System;
using System.Collections.Generic;
using JalsatoGameLib;

public static class GGLK
{
    static bool initialized;

    public static void InitializeService(string appId, string appKey, Dictionary<string, string> customerInfo) { initialized = true; }

    public static void Authorize(string userId, Action callback, Action<int, string> errorCallback)
    {
        if (!initialized) { if (errorCallback != null) errorCallback((int)ResponseCode.NotInitialized, ResponseCode.NotInitialized.ToString()); return; }
        callback();
    }

    public static void ResetAuthorization() { }

    /// <summary>The word list is held here (KeywordFilter.NgWords), so there is nothing to download.</summary>
    public static void UpdateKeywordList(Action callback, Action<int, string> errorCallback) { callback(); }

    public static void Filter(string text, Action<KeywordFilter.Result> callback) { callback(KeywordFilter.Check(text)); }

    public static string GetUUID() { return GameLibSettings.DeviceId; }
}
