/*
 * Each test starts the world map or the trophy room scene and drives it with taps, drags and
 * simulated seconds through Engine. It then checks saved prefs, printed analytics lines, the
 * objects in the scene and the current scene name. Where a test needs a given starting point,
 * achievement state is set directly through AchievementManager or CloudPlayerPrefs.
 */
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>Earning achievements, the achievement list and the trophy room.</summary>
public class AchievementTests
{
	[Fact]
	public void BuyingTheFirstSkinEarnsAnAchievementWhoseBannerSlidesInOnTheHUD()
	{
		ShopTests.StartMap();
		Tap("Shop");
		Tap("GirlButton");
		// Gives the purchase time to finish and the banner time to slide in before its position is
		// read.
		Engine.RunSeconds(1.3f);

		Assert.Equal(1, CloudPlayerPrefs.Ptr().GetInt("ach_BUY_COSMETIC_ITEM", 0));
		Assert.True(TestGame.Printed("GA event Achievements:Complete:BUY_COSMETIC_ITEM"));
		AchievementBanner banner = Object.FindObjectOfType<AchievementBanner>();
		Camera hud = GameObject.Find("HUDCamera").GetComponent<Camera>();
		Assert.Same(hud.transform, banner.transform.parent);
		// The banner rests just below the top edge of the HUD camera's view, compared to one
		// decimal place.
		Assert.Equal(hud.orthographicSize - 0.15f, banner.transform.localPosition.y, 1);
		Assert.Equal("Dressed Up", banner.header.text);

		// Two more seconds are enough for the banner to hide itself by turning off its object.
		Engine.RunSeconds(2f);
		Assert.False(banner.gameObject.activeSelf);
	}

	[Fact]
	public void AchievementListShowsEveryRowAndThePointsScrollsAndCloses()
	{
		ShopTests.StartMap();
		// WATCH_CREDITS is completed before the menu opens, so the points label should show
		// exactly its points over the total of 680.
		AchievementManager.Ptr().GetAchievement("WATCH_CREDITS").Complete(false);
		Tap("Achievements");
		Engine.Frame();

		AchievementMenu menu = Object.FindObjectOfType<AchievementMenu>();
		Assert.Equal(AchievementManager.Ptr().GetAchievements().Count, menu.Items.childCount);
		Assert.Equal(AchievementManager.Ptr().GetAchievement("WATCH_CREDITS").points + "/680", menu.PointsLabel.text);

		Engine.Drag(640, 200, 640, 500);
		Engine.RunSeconds(1f);
		// The drag plus a second of scrolling must move the list's moveBase more than 2 units up.
		Assert.True(menu.moveBase.localPosition.y > 2f);

		Tap("Back");
		// Unity objects compare as false once destroyed, so this checks that Back removed the
		// menu.
		Assert.False(menu);
		Assert.True(GameObject.Find("HUDCamera").GetComponent<WorldMapHUDManager>().icecreamBase.activeSelf);
	}

	[Fact]
	public void TrophyRoomFromTheMapDragsShowsCompletedSouvenirsAndPointsAndGoesBack()
	{
		ShopTests.StartMap();
		MyAchievement souvenir = AchievementManager.Ptr().GetAchievement("SOUVENIER_143");
		// Only souvenir 143 is completed, so only its trophy should appear, and souvenir 140
		// should not.
		souvenir.Complete(false);
		Tap("TrophyRoom");
		Engine.RunSeconds(0.5f);
		Assert.Equal("trophy_room", Engine.CurrentScene);

		Assert.NotNull(GameObject.Find("Souvenier143"));
		Assert.Null(GameObject.Find("Souvenier140"));
		Assert.StartsWith(souvenir.points + "/", GameObject.Find("Points").GetComponent<TMPro.TextMeshPro>().text);

		// A leftward drag of 600 pixels should pan the camera past x 3.
		Engine.Drag(900, 360, 300, 360);
		Engine.RunSeconds(1f);
		Assert.True(Camera.main.transform.position.x > 3f);

		Tap("Back");
		Engine.RunSeconds(0.5f);
		Assert.Equal("WorldMap", Engine.CurrentScene);
	}

	[Fact]
	public void AllKeysIsNotCompleteWhileLevel56sOrTheLastBonusLevelsKeyIsMissing()
	{
		TestGame.Start("trophy_room");
		// The keys of levels 1 to levelCount-1 and of bonus levels 100 to (bonusLevelCount-1)*100
		// are set. For example, a levelCount of 56 sets key1 to key55, and the last key of each
		// kind is left out.
		for (int i = 1; i < LevelManager.levelCount; i++) CloudPlayerPrefs.Ptr().SetInt("key" + i, 1);
		for (int i = 1; i < LevelManager.bonusLevelCount; i++) CloudPlayerPrefs.Ptr().SetInt("key" + i * 100, 1);
		MyAchievement allKeys = AchievementManager.Ptr().GetAchievement("ALL_KEYS");

		AchievementManager.Ptr().CheckAchievement("ALL_KEYS");
		Assert.False(allKeys.IsCompleted());

		// The last level key alone is not enough while the last bonus key is still missing.
		CloudPlayerPrefs.Ptr().SetInt("key" + LevelManager.levelCount, 1);
		AchievementManager.Ptr().CheckAchievement("ALL_KEYS");
		Assert.False(allKeys.IsCompleted());

		CloudPlayerPrefs.Ptr().SetInt("key" + LevelManager.bonusLevelCount * 100, 1);
		AchievementManager.Ptr().CheckAchievement("ALL_KEYS");
		Assert.True(allKeys.IsCompleted());
	}
}
