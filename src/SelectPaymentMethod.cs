/*
 * Both button handlers buy the current shop item, then allow the attached popup's removal and
 * close it.
 */
using UnityEngine;


public class SelectPaymentMethod : MonoBehaviour {
	
	private Popup popup;

	void Start()
	{
		popup = GetComponent<Popup> ();
	}

	public void FortumoButton()
	{
		ShopItem.currentShopItem.MakePurchase ();
		
		popup.allowRemove = true;
		
		popup.Close ();
	}
	
	public void MarketplaceButton()
	{
		ShopItem.currentShopItem.MakePurchase ();
		
		popup.allowRemove = true;
		
		popup.Close ();
	}
}
