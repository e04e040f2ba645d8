/*
 * Drives popups, the thank-you credit and shop-item purchases through the engine one frame at a
 * time and checks the popup count, the saved ice creams and whether an item counts as bought. Each
 * test starts a new game, so the save begins at the 500 ice creams that the GetInt defaults
 * assume.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Popups, the thank-you popup's credit, and buying shop items.</summary>
public class PopupTests
{
	private static int Open(string name)
	{
		// Unity names an instantiated prefab copy after the prefab plus "(Clone)", so this counts
		// the live copies of one popup prefab.
		return Object.FindObjectsOfType<Popup>().Count(p => p.name == name + "(Clone)");
	}

	[Fact]
	public void PopupThatMayNotBeRemovedStaysOnCloseAndGoesOnForceClose()
	{
		TestGame.Start("introMain");
		int before = Popup.count;
		Popup popup = PopupHelper.NoIcecreamPopup();
		popup.allowRemove = false;
		// Destroying a Unity object takes effect at the end of a frame, so each count and
		// existence check comes after a frame.
		Engine.Frame();
		Assert.Equal(before + 1, Popup.count);

		popup.Close();
		Engine.Frame();
		// A destroyed Unity object compares as false, so this checks that Close left the popup
		// alive.
		Assert.True(popup);
		Assert.Equal(before + 1, Popup.count);

		popup.ForceClose();
		Engine.Frame();
		Assert.False(popup);
		Assert.Equal(before, Popup.count);
	}

	[Fact]
	public void ClosingAPopupSendsItsCloseMessage()
	{
		TestGame.Start("touchTest");
		Popup popup = PopupHelper.PurchaseFailed();
		popup.onCloseTarget = GameObject.Find("Receiver");
		popup.onCloseMessage = "Play";
		Engine.Frame();

		Assert.True(Engine.TapObject("OkButton"));

		Assert.False(popup);
		Assert.Equal(new[] { "Play" }, GameObject.Find("Receiver").GetComponent<TapProbe>().heard);
	}

	[Fact]
	public void ThankYouPopupAddsItsIcecreamsToTheSaveOnce()
	{
		TestGame.Start("introMain");

		PopupHelper.ThankYouForPurchaseIcecreamPopup(250, true, "ICECREAMS_ADDED");
		// The 60 frames give the popup time to add the credit repeatedly if it did; 500 plus 250
		// must still give 750.
		Engine.Frame(60);

		Assert.Equal(750, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
	}

	[Fact]
	public void ThankYouPopupWithoutChangeIcecreamsAddsNothing()
	{
		TestGame.Start("introMain");

		PopupHelper.ThankYouForPurchaseIcecreamPopup(250, false, "ICECREAMS_ADDED");
		Engine.Frame(5);

		Assert.Equal(500, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
	}

	private static ShopItem Item(string id, int icecreams, float realMoney)
	{
		ShopItem item = new GameObject("ShopItem").AddComponent<ShopItem>();
		item.id = id;
		item.icecreams = icecreams;
		item.realMoney = realMoney;
		Engine.Frame();
		return item;
	}

	[Fact]
	public void ShopItemForIcecreamsIsBoughtWhenThePlayerHasEnough()
	{
		TestGame.Start("introMain");
		// The negative amount is a price in ice creams: 500 minus 200 leaves the 300 checked
		// below.
		ShopItem item = Item("test_level_pack", -200, 0f);

		item.OnTryPurchase();
		Engine.Frame();

		Assert.True(item.iap.IsBought());
		Assert.Equal(300, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
		Assert.Equal(0, Open("NoIcecreamPopup"));
	}

	[Fact]
	public void ShopItemForIcecreamsOpensTheNoIcecreamPopupWhenThePlayerHasTooFew()
	{
		TestGame.Start("introMain");
		// 199 is one short of the 200 price, so the purchase must be refused and the save left
		// unchanged.
		CloudPlayerPrefs.Ptr().SetInt("icecreams", 199);
		ShopItem item = Item("test_level_pack", -200, 0f);

		item.OnTryPurchase();
		Engine.Frame();

		Assert.Equal(1, Open("NoIcecreamPopup"));
		Assert.False(item.iap.IsBought());
		Assert.Equal(199, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
	}

	[Fact]
	public void RealMoneyShopItemEndsInThePurchaseFailedPopupAndOwnsNothing()
	{
		TestGame.Start("introMain");
		// A real-money price; the test expects the charge to fail, the loading popup to be gone
		// and nothing owned.
		ShopItem item = Item("test_icecreams_1", 0, 0.99f);

		item.OnTryPurchase();
		Engine.Frame(5);

		Assert.Equal(1, Open("PurchaseFailed"));
		Assert.Equal(0, Open("LoadingPurchase"));
		Assert.False(item.iap.IsBought());
		Assert.Equal(500, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
	}
}
