/*
 * Maps Unity's runtime platform to a short lowercase tag, returning an empty string on platforms
 * not listed.
 */
using UnityEngine;

public static class Platform 
{
	static bool init;
	static string platformString = string.Empty;
	
	public static string GetString() 
	{
		if( init == false ) 
		{
			// Checks run in order, so a Windows editor reports win32 before the web check.
			if( Application.platform == RuntimePlatform.Android )
				platformString = "android";
			else if( Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer )
				platformString = "win32";
			else if( Application.platform == RuntimePlatform.WP8Player )
				platformString = "wp8";
			else if( Application.platform == RuntimePlatform.IPhonePlayer )
				platformString = "ios";
			else if( Application.isWebPlayer )
				platformString = "web";
		}

		return platformString;
	}
}
