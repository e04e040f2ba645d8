using System;
using UnityEngine.SocialPlatforms;
#if UNITY_ANDROID
using GooglePlayGames.BasicApi;
#endif
using UnityEngine;

/// <summary>
/// Standardize initialization of social, billing, etc.
/// </summary>
public static class Initializer
{
    static bool loggingIn;

    static bool firstSocialInit = true;

    public static void InitAllIfNeeded()
    {
        InitUnibill(OnUnibillInit);

        if (!loggingIn && PlayerPrefs.GetInt("social_login", 1) == 1)
        {
            InitSocial(delegate(bool success)
            {
                Debug.Log("Social auth: " + (success ? Social.localUser.userName : "failed"));
                if (success)
                {
                    CloudPlayerPrefs.useGoogleSave = true;
                    CloudPlayerPrefs.Ptr().LoadFromCloud();
                }
            });
        }
    }

    #region UNIBILL
    static bool unibillInitializing;

    public static void InitUnibill(Action<UnibillState> onReady = null)
    {

        if (!Unibiller.Initialised && !unibillInitializing)
        {
            unibillInitializing = true;
            if (onReady != null)
                Unibiller.onBillerReady += onReady;

            Unibiller.Initialise();
        }
    }

    private static void OnUnibillInit(UnibillState state)
    {
        Unibiller.onBillerReady -= OnUnibillInit;
        unibillInitializing = false;
    }
    #endregion

    public static void InitSocial(Action<bool> callback)
    {
        if (loggingIn)
        {
            Debug.LogError("already logging in...");
            return;
        }

        if (firstSocialInit)
        {
#if UNITY_ANDROID
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
                .Build();
            
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.Activate();
#endif
            firstSocialInit = false;
        }

        if (!Social.localUser.authenticated)
        {
            loggingIn = true;
            Social.localUser.Authenticate(delegate(bool success)
            {
                loggingIn = false;
                PlayerPrefs.SetInt("social_login", success ? 1 : 0);
                PlayerPrefs.Save();
                callback(success);
            });
        }
        else
        {
            callback(true);
        }
    }
    
    
}
