/*
 * Opens the shop popup prefab from Resources behind a dark blue dimming fade, and clears that fade
 * when the popup calls ClosePurchasePopup on this object.
 */
using UnityEngine;

public class AddIcecreams : MonoBehaviour 
{
	// Unity Object References
	public ScreenFade fade;

	// Core Variables
	GameObject purchasePopup;

	void Start () 
	{

	}

	void Update () 
	{
	
	}

	public Popup OpenPurchasePopup()
	{
		if(fade != null)
		{
			fade.StartFade(new Color(0,0,0,0), new Color(0.05f,0.05f,0.2f,0.7f), 0, 0.2f);
		}

		Popup popup = null;
		// Only one popup is made; while purchasePopup still refers to a live object, nothing new
		// is created and null is returned.
		if(purchasePopup == null)
		{
			purchasePopup = Instantiate(Resources.Load("Prefabs/Popups/ShopPopup") as GameObject, new Vector3(0, 0, -5), Quaternion.identity) as GameObject;	
			popup = purchasePopup.GetComponent<Popup>();
			popup.onCloseTarget = gameObject;
			popup.onCloseMessage = "ClosePurchasePopup";
		}

		return popup;
	}

	public void ClosePurchasePopup()
	{
		if(fade != null)
		{
			fade.StartFade(new Color(0.05f,0.05f,0.2f,0.7f), new Color(0,0,0,0), 0, 0.15f);
		}
	}
}
