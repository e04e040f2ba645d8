/*
 * Static events that outside platform code can subscribe to. Each method raises its event if any
 * handler is attached and otherwise does nothing. OpenAdvertisement first checks the internet
 * connection and calls back with false when offline or when no handler is attached.
 */
using UnityEngine;
using System;

public class XAMLCommunicator : MonoBehaviour {

	void Start () 
	{
	}
	
	void Update () 
	{
	}

	public static event Action OpenRate;
	public static event Action OpenFacebook;
	public static event Action<string> OpenURLEvent;
	public static event Action<Action<bool>> OpenAd;
	public static event Action<Action<string>> DeviceID;

	/// <summary>
	/// The callback is always answered: it is passed to the handler when online, otherwise it is
	/// called with false.
	/// </summary>
	public static void OpenAdvertisement(Action<bool> callback)
	{
		VelviTix.Ptr().CheckInternetConnection(delegate(bool success)
		{
			if (success)
			{
				if (OpenAd != null)
				{
					OpenAd(callback);
				}
				else
				{
					callback(false);
				}
			}
			else
			{
				callback(false);
			}
		}
		);
	}

	public static void OpenReviewMenu()
	{
		if (OpenRate != null)
		{
			OpenRate();
		}
	}

	public static void OpenFacebookWP8()
	{
		if (OpenFacebook != null)
		{
			OpenFacebook();
		}
	}

	public static void OpenURL(string url)
	{
		if (OpenURLEvent != null)
		{
			OpenURLEvent(url);
		}
	}

	public static void GetDeviceID(Action<string> response)
	{
		if (DeviceID != null)
		{
			DeviceID(response);
		}
	}
}
