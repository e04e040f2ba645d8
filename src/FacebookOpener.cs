/*
 * Opens one fixed social page in the browser via Application.OpenURL.
 */
using UnityEngine;

public class FacebookOpener 
{
	public static void OpenFacebook()
	{
		string url = "https://www.facebook.com/samplestudio";
		Application.OpenURL( url );
	}
}
