using UnityEngine;

/*
 * Script for the Rate My App popup-window
 */

public class RatePopup : MonoBehaviour
{
    // popup object
    Popup popup;

	// Use this for initialization
	void Start ()
    {
        popup = GetComponent<Popup>();
	}

    void YesClick()
    {
        Debug.Log("rate my app yes click");

        if(popup != null)
        {
            Application.OpenURL("http://play.google.com/store/apps/details?id=com.google.android.apps.maps");
            // The delay lets the store page open before the popup closes and the reward is given;
            // a second tap restarts it, so the reward is given once.
            CancelInvoke("CloseRate");
            Invoke("CloseRate", 0.6f);
        }
    }

    /// <summary>
    /// Marks the app as rated and grants 100 ice creams.
    /// </summary>
    public void CloseRate()
    {
        // exit, flag rated
        CloudPlayerPrefs.Ptr().SetInt("rate_my_app_rated", 1);
        CloudPlayerPrefs.Ptr().Save();
        popup.allowRemove = true;
        popup.Close();
        PopupHelper.ThankYouForPurchaseIcecreamPopup(100, true, "ICECREAMS_ADDED");
    }

    void NoClick()
    {
        Debug.Log("rate my app no click");

        if (popup != null)
        {
            popup.allowRemove = true;
            popup.Close();
        }
    }

    void FacebookYesClick()
    {
        Debug.Log("rate my app no click");

        if (popup != null)
        {
            popup.allowRemove = true;
            popup.Close();
        }
    }
}
