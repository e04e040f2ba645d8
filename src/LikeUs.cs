/*
 * Handles the two answers of a like-request popup: yes records the like after a short delay and
 * shows a reward popup for 100 ice creams, and no just closes the popup.
 */
using UnityEngine;

public class LikeUs : MonoBehaviour
{

    private Popup popup;

    void Start()
    {
        popup = GetComponent<Popup>();
    }

    private void YesClick()
    {
        Debug.Log("facebook like");

        if (popup != null)
        {
            // CloseLikePopup uses popup without a null check, so it is only scheduled here when a
            // popup exists.
            Invoke("CloseLikePopup", 0.3f);
        }
    }

    public void CloseLikePopup()
    {
        CloudPlayerPrefs.Ptr().SetInt("facebook_popup_liked", 1);
        popup.allowRemove = true;
        popup.Close();
        PopupHelper.ThankYouForPurchaseIcecreamPopup(100, true, "ICECREAMS_ADDED");

    }

    private void NoClick()
    {
        Debug.Log("facebook like no");
        if (popup != null)
        {
            popup.allowRemove = true;
            popup.Close();
        }
    }

}
