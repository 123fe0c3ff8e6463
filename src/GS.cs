using UnityEngine;
using GooglePlayGames;

public class GS
{
    public static void Authenticate(System.Action<bool> onCompleted = null)
    {
        #if UNITY_EDITOR
        if(onCompleted != null)
        {
            onCompleted(true);
        }
        #else 
            #if UNITY_ANDROID
            if(Social.localUser.authenticated == true)
            {
                if(onCompleted != null)
                {
                    onCompleted(true);
                }
                return;
            }

            // 認証前にGooglePlayGamesのPlatformをActivateする必要がある
            GooglePlayGames.PlayGamesPlatform.Activate();

            Social.localUser.Authenticate((bool success) => { 
                Debug.Log("GooglePlayGameServices Authenticatication: " + (success ? "succeed!" : "failed!"));
                if(onCompleted != null)
                {
                    onCompleted(success);
                }
            });
            #else
            if(onCompleted != null)
            {
                onCompleted(true);
            }
            #endif
        #endif
    }

    public static void OpenGPGSLeaderboard()
    {
        #if UNITY_EDITOR
        #else 
            #if UNITY_ANDROID
            Authenticate((bool success) => {
                if(success == true)
                {
                    Social.ShowLeaderboardUI();
                }
            });
            #endif
        #endif
    }

    public static void OpenGPGSAchievements()
    {
        #if UNITY_EDITOR
        #else 
            #if UNITY_ANDROID
            Authenticate((bool success) => {
                if(success == true)
                {
                    Social.ShowAchievementsUI();
                }
            });
            #endif
        #endif
    }
}
