/*
 * A hidden support channel: holding exactly three touches for more than 5 s opens the on-screen
 * keyboard, once per hold. When typing is done, the text is sent with the device id to the
 * contact-support backend, and the success or failure prefab is instantiated depending on whether
 * the reply is "ok".
 */
using UnityEngine;

public class ContactSupport : MonoBehaviour
{
	public GameObject successPrefab;
	public GameObject failurePrefab;

	private float timer = 0;
	private bool opened = false;

	TouchScreenKeyboard keyboard;

	void Start()
	{
	}

	void OpenInput()
	{
		keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, false, false);
	}

	void ShowResult(bool success)
	{
		if (success)
		{
			Instantiate(successPrefab);
		}
		else
		{
			Instantiate(failurePrefab);
		}
	}

	void Update()
	{
		if (Input.touchCount == 3)
		{
				timer += Time.deltaTime;

				if (!opened && timer > 5f)
				{
					opened = true;
					OpenInput();
				}
		}
		else
		{
			// Any other touch count resets the timer and allows the keyboard to open again.
			timer = 0;
			opened = false;
		}

		if (keyboard != null && keyboard.done)
		{
			SendToBackend(keyboard.text);
			// Cleared so each finished message is sent only once.
			keyboard = null;
		}
	}

	void SendToBackend(string message)
	{
		// Both the device id and the message are URL-escaped.
		string url = VelviTix.GetBackendURL("/contact-support.php?device=" + WWW.EscapeURL(VelviTix.GetDeviceIDString()) + "&msg=" + WWW.EscapeURL(message));
		Debug.Log("contact support: " + url);

		VelviTix.Ptr().Request(url, (WWWForm)null, (WWW www) =>
			{
				// Only the exact reply "ok" counts as success.
				bool success = www.text == "ok";

				if (!success)
				{
					Debug.LogError(www.text);
					Debug.LogError(www.error);
				}

				ShowResult(success);
			}
		);
	}
}
