/*
 * Wraps Unity Ads for a single rewarded placement. Initialization waits on a connectivity check,
 * and TryShowAd either shows the ad with the caller's result callback or reports Failed straight
 * away.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsHelper
{
	public const float waitForUnityTime = 5.0f;

	static Action<bool> pb;

	public static void InitIfNeeded()
	{
		if (Advertisement.isInitialized == false)
		{
			if (Advertisement.isSupported)
			{
				Init();
			}
			else
			{
				Debug.LogError("Platform not supported");
			}
		}
	}

	public static void TryShowAd(Action<ShowResult> callback)
	{
		if (Advertisement.isInitialized)
		{
			if (Advertisement.IsReady(GetZone()))
			{
                Advertisement.Show(GetZone(), new ShowOptions { resultCallback = callback });
			}
			else
			{
				Debug.LogError("UnityAds initialized but not ready");
				// The callback is called synchronously with Failed, so the caller always gets a
				// result even when no ad is shown.
				callback(ShowResult.Failed);
			}
		}
		else
		{
			if (Advertisement.isSupported)
			{
				// Starts initialization so a later attempt can succeed; this call still reports
				// Failed.
				Init();
			}
			else
			{
				Debug.LogError("Platform not supported");
			}
			callback(ShowResult.Failed);
		}
	}

	static void Init()
	{
		if (Advertisement.isInitialized == false)
		{
					// Initialize runs only inside the connectivity callback, so isInitialized
					// stays false until a connection has been reported.
					VelviTix.Ptr().CheckInternetConnection(hasConnection =>
					{
						if (hasConnection)
						{
							Debug.Log("UnityAds initialize...");
                            // The second argument is the test-mode flag, set on for debug builds.
                            Advertisement.Initialize(GetGameId(), Debug.isDebugBuild);
						}
						else
						{
							Debug.LogError("UnityAds no internet");
						}
					});
		}
		else
		{
			Debug.Log("UnityAds already inited");
		}
	}

	static string GetGameId()
	{
		return "YOUR_UNITY_ADS_GAME_ID";
	}

	static string GetZone()
	{
		return "rewardedVideoZone";
	}
}
