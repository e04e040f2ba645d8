using UnityEngine;

public class OpenFacebookPage : MonoBehaviour {

	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {
	}

	public void OpenURL()
	{
        string url = "https://www.facebook.com/samplestudio";
		// Opens the studio page in the system browser or app.
		Application.OpenURL(url);
	}
}
