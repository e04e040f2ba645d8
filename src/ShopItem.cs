using System.Collections.Generic;
using UnityEngine;
using Unibill;

/// <summary>
/// A shop entry: a negative icecreams is its price in ice creams, an item with realMoney is bought
/// through billing, and an owned cosmetic item is equipped instead of bought.
/// </summary>
public class ShopItem : MonoBehaviour
{
	public string id;
	public Inapp iap;
	public int icecreams;
	public float realMoney;

	/// <summary>
	/// The item last tapped; the payment method popup buys it.
	/// </summary>
	public static ShopItem currentShopItem = null;

	/// <summary>
	/// Store price strings by item id.
	/// </summary>
	public static Dictionary<string, string> iapPrices = new Dictionary<string, string>();

	System.Action afterPurchase;

	void Start()
	{
		// Entries placed in the shop know only their id; code that adds the component sets iap.
		if (iap == null)
			iap = InappManager.Ptr().GetInapp(id);
	}

	void OnDestroy()
	{
		RemoveBillingEvents();
	}

	public void SetColor(Color color)
	{
		foreach (tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>())
			sprite.color = color;
	}

	/// <summary>
	/// The popup this item is shown in, or null.
	/// </summary>
	public Popup GetPopup()
	{
		return GetComponentInParent<Popup>();
	}

	public void SetAfterPurchaseCallback(System.Action callback)
	{
		afterPurchase = callback;
	}

	public void OnTryPurchase()
	{
		currentShopItem = this;

		if (iap.isCosmetic && iap.IsBought())
		{
			iap.Equip();
			return;
		}

		if (realMoney > 0)
		{
			MakePurchase();
			return;
		}

		// A player with no saved count has 500.
		if (CloudPlayerPrefs.Ptr().GetInt("icecreams", 500) >= -icecreams)
			Purchase(true, string.Empty);
		else
			PopupHelper.NoIcecreamPopup();
	}

	/// <summary>
	/// Asks billing for the item; the loading popup shows until billing answers through its events.
	/// </summary>
	public void MakePurchase()
	{
		if (!Unibiller.Initialised)
		{
			// Billing is initialised first and the purchase retried from its ready callback.
			Initializer.InitUnibill((UnibillState state) =>
			{
				if (state == UnibillState.SUCCESS ||
					state == UnibillState.SUCCESS_WITH_ERRORS)
					MakePurchase();
				else
					PopupHelper.PurchaseFailed();
			});
			return;
		}

		Unibiller.onPurchaseCompleteEvent += Unibiller_onPurchaseCompleteEvent;
		Unibiller.onPurchaseFailed += Unibiller_onPurchaseFailed;

		PopupHelper.LoadingPurchase();
		Unibiller.initiatePurchase(id);
	}

	/// <summary>
	/// Records the purchase (spending the ice cream price) and runs the after-purchase callback.
	/// </summary>
	public void Purchase(bool syncWithCloud, string receipt)
	{
		iap.Buy(icecreams, realMoney, syncWithCloud, receipt);

		if (afterPurchase != null)
			afterPurchase();
	}

	void Unibiller_onPurchaseCompleteEvent(PurchaseEvent obj)
	{
		RemoveBillingEvents();
		LoadingPopup.ClosePopup();

		Purchase(true, obj.Receipt);
	}

	void Unibiller_onPurchaseFailed(PurchasableItem item)
	{
		RemoveBillingEvents();
		LoadingPopup.ClosePopup();

		PopupHelper.PurchaseFailed();
	}

	void RemoveBillingEvents()
	{
		Unibiller.onPurchaseCompleteEvent -= Unibiller_onPurchaseCompleteEvent;
		Unibiller.onPurchaseFailed -= Unibiller_onPurchaseFailed;
	}
}
