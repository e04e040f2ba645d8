/*
 * Exercises the skin carousel, the ice-cream shop popup, the like and rate rewards and buying
 * cosmetics, checking results in the save and on screen. Because the inapp catalogue lives in a
 * static that survives an engine reset, a test that needs a new device clears it first so that
 * purchases are read from the new save.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>The shop carousel, the ice-cream shop popup and the rate/like rewards.</summary>
public class ShopTests
{
	/// <summary>The catalogue keeps its items (and what they knew of being bought) in a static: a new device reads them anew.</summary>
	private static void ForgetCatalogue()
	{
		// Setting the private static to null makes the next InappManager.Ptr build the catalogue
		// from the current save.
		typeof(InappManager).GetField("ptr", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	/// <summary>The world map on a new device.</summary>
	public static void StartMap()
	{
		WorldMapTests.StartMap(p => ForgetCatalogue());
	}

	[Fact]
	public void TheShopOpenedDuringTheIcecreamCountUpShowsTheTotal()
	{
		// 30 of the saved 530 ice creams belong to the session, so the map counts up to them; the
		// shop must show the full 530.
		WorldMapTests.StartMap(p => { Icecream.SessionIcecreams = 30; p.SetInt("icecreams", 530); });
		Tap("Shop");
		Engine.Frame(2);
		Assert.Equal("530", GameObject.Find("HUDCamera/Icecreams/Label").GetComponent<TMPro.TextMeshPro>().text);
	}

	[Fact]
	public void ShopDragsToASkinBuysItEquipsItOnTheMapAndRefusesWithTooFewIcecreams()
	{
		StartMap();
		Tap("Shop");
		Shop shop = Object.FindObjectOfType<Shop>();
		Vector3 carousel = GameObject.Find("HUDCamera").GetComponent<Camera>().WorldToScreenPoint(shop.shopCollider.bounds.center);
		// A drag of 274 pixels to the left from the carousel centre moves it one item along.
		Engine.Drag(carousel.x, carousel.y, carousel.x - 274, carousel.y);
		Engine.RunSeconds(2f);
		Assert.Equal("girl_penguin", Shop.selected.id);
		// After the two seconds of settling, the carousel rests exactly one item distance to the
		// left, to one decimal place.
		Assert.Equal(-shop.itemDistance, shop.moveBase.localPosition.x, 1);

		Tap("GirlButton");
		// The girl penguin costs 300, leaving 200 of 500; a second tap on an owned skin equips it.
		Assert.Equal(200, Icecreams());
		Assert.Equal(1, CloudPlayerPrefs.Ptr().GetInt("inapp_girl_penguin", 0));
		Tap("GirlButton");
		Assert.Equal("girl_penguin", CloudPlayerPrefs.Ptr().GetString("equipped_iap", ""));

		// 200 ice creams are too few for the knight, so NoIcecreamPopup opens and nothing is
		// recorded as bought.
		Tap("KnightButton");
		Engine.Frame();
		Assert.NotNull(GameObject.Find("NoIcecreamPopup(Clone)"));
		Assert.Equal(0, CloudPlayerPrefs.Ptr().GetInt("inapp_knight_penguin", 0));
		Tap("OkButton");

		Tap("Back");
		Assert.Null(GameObject.Find("Shop(Clone)"));
		// Closing the shop shows the equipped skin on the map's penguin.
		Assert.Equal("pink_pose", GameObject.Find("Penguin").GetComponent<tk2dSprite>().spriteName);
	}

	[Fact]
	public void IcecreamShopListsItsEntriesFailsToChargeRealMoneyRestoresAndCloses()
	{
		StartMap();
		Tap("AddIcecreams");
		Engine.Frame();
		foreach (string entry in new[] { "LikeUs", "Video", "Icecreams", "FullGame", "Donate" })
			Assert.NotNull(GameObject.Find(entry + "(Clone)"));

		Tap("BuyIcecreams");
		// Three frames let the failed charge close the loading popup and open PurchaseFailed.
		Engine.Frame(3);
		Assert.NotNull(GameObject.Find("PurchaseFailed(Clone)"));
		Assert.Null(GameObject.Find("LoadingPurchase(Clone)"));
		Assert.Equal(0, CloudPlayerPrefs.Ptr().GetInt("inapp_icecreams_1000", 0));
		Tap("OkButton");

		Tap("Restore");
		Engine.Frame(3);
		Assert.False(LevelManager.IsFullGame());

		Tap("Close");
		Assert.False(PurchasePopup.IsOpen());
		// Neither the failed purchase nor the restore changed the default 500.
		Assert.Equal(500, Icecreams());
	}

	[Fact]
	public void TheLikeOfferGivesItsIcecreamsOnceAndIsGoneAfterwards()
	{
		StartMap();
		Tap("AddIcecreams");
		Engine.Frame();
		Tap("LikeYes");
		Engine.RunSeconds(1f);
		// A like is worth 100, giving 600.
		Assert.Equal(600, Icecreams());
		Assert.Null(GameObject.Find("LikeUs(Clone)"));
		Tap("OkButton");
		Tap("Close");

		Tap("AddIcecreams");
		Engine.Frame();
		Assert.NotNull(GameObject.Find("Video(Clone)"));
		Assert.Null(GameObject.Find("LikeUs(Clone)"));
		// When the shop opens again, the like entry stays gone and no second reward is paid.
		Assert.Equal(600, Icecreams());
	}

	[Fact]
	public void RateYesOpensTheStorePageFlagsAndGives100Icecreams()
	{
		// The rate popup is built by hand: a Yes child with a collider, so the tap hits it, and a
		// Button that calls YesClick on the popup object.
		TestGame.Start("touchTest");
		var rate = new GameObject("RatePopup");
		rate.AddComponent<Popup>();
		rate.AddComponent<RatePopup>();
		var yes = new GameObject("Yes");
		yes.transform.parent = rate.transform;
		yes.AddComponent<BoxCollider2D>();
		Button button = yes.AddComponent<Button>();
		button.target = rate;
		button.targetFunction = "YesClick";
		Engine.Frame();

		Assert.True(Engine.TapObject("Yes"));
		Engine.RunSeconds(1f);

		Assert.True(TestGame.Printed("OpenURL http://play.google.com/store/apps/details?id="));
		Assert.False(rate);
		Assert.Equal(1, CloudPlayerPrefs.Ptr().GetInt("rate_my_app_rated", 0));
		// The reward is 100, so 500 becomes 600.
		Assert.Equal(600, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
	}

	[Fact]
	public void ACosmeticIsBoughtOnlyOnce()
	{
		TestGame.Start("touchTest");
		ForgetCatalogue();
		Inapp girl = InappManager.Ptr().GetInapp("girl_penguin");

		girl.Buy(-300);
		// The second purchase is refused, so only one 300 is taken: 500 becomes 200.
		girl.Buy(-300);

		Assert.True(girl.IsBought());
		Assert.Equal(200, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
		Assert.True(TestGame.Printed("Tried to buy inapp but cosmetic already bought: girl_penguin"));
	}
}
