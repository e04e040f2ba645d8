using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The shop carousel, the ice-cream shop popup and the rate/like rewards: jobs J17-J19.</summary>
public class ShopTests
{
	/// <summary>The catalogue keeps its items (and what they knew of being bought) in a static: a new device reads them anew.</summary>
	private static void ForgetCatalogue()
	{
		typeof(InappManager).GetField("ptr", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	[Fact]
	public void J19_RateYesOpensTheStorePageFlagsAndGives100Icecreams()
	{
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
		Assert.Equal(600, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
	}

	[Fact]
	public void ACosmeticIsBoughtOnlyOnce()
	{
		TestGame.Start("touchTest");
		ForgetCatalogue();
		Inapp girl = InappManager.Ptr().GetInapp("girl_penguin");

		girl.Buy(-300);
		girl.Buy(-300);

		Assert.True(girl.IsBought());
		Assert.Equal(200, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
		Assert.True(TestGame.Printed("Tried to buy inapp but cosmetic already bought: girl_penguin"));
	}
}
