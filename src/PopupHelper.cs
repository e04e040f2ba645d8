/*
 * Each helper instantiates a prefab by name and hands back its Popup component; only the ice cream
 * thanks popup is configured first.
 */
using UnityEngine;

/// <summary>
/// Opens the common popups from Resources/Prefabs/Popups.
/// </summary>
public static class PopupHelper
{
	public static Popup NoIcecreamPopup()
	{
		return Open("NoIcecreamPopup");
	}

	public static Popup ThankYouForPurchasePopup()
	{
		return Open("ThankYouForPurchasePopup");
	}

	/// <summary>
	/// Shows count ice creams; with changeIcecreams the popup credits them itself.
	/// </summary>
	public static Popup ThankYouForPurchaseIcecreamPopup(int count, bool changeIcecreams, string descriptionID)
	{
		Popup popup = Open("ThankYouForPurchaseIcecreamPopup");

		// The fields are set in the same call as Instantiate, so they are in place before the
		// popup's Start runs on the next frame.
		ThankYouPopup thanks = popup.GetComponent<ThankYouPopup>();
		thanks.icecreamCount = count;
		thanks.changeIcecreams = changeIcecreams;
		thanks.descriptionID = descriptionID;

		return popup;
	}

	public static Popup ThankYouForLevelPack()
	{
		return Open("ThankYouForLevelPack");
	}

	public static Popup LoadingPurchase()
	{
		return Open("LoadingPurchase");
	}

	public static Popup PurchasesRestored()
	{
		return Open("PurchasesRestored");
	}

	public static Popup PurchaseFailed()
	{
		return Open("PurchaseFailed");
	}

	static Popup Open(string name)
	{
		// The name is appended to the folder path, so it must match the prefab's file name
		// exactly.
		GameObject popup = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Prefabs/Popups/" + name));
		return popup.GetComponent<Popup>();
	}
}
