/*
 * These tests check the world map against the save data and the game's rules. StartMap starts a
 * server and a fresh device, lets a callback write save values, loads WorldMap and steps two
 * frames; tests then tap objects by name and read labels, prefs and achievements. The string from
 * TestGame.Start is the device data, and TestGame.Start(null, data) restarts from it to prove a
 * change was persisted. Daily bonus days come from Today.
 */
using System;
using TMPro;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>The world map (scene WorldMap): the jobs and the rules of level prices, key unlocks and the daily bonus streak.</summary>
public class WorldMapTests
{
	/// <summary>A new device whose save gets the given values, then the map.</summary>
	internal static string StartMap(Action<CloudPlayerPrefs> save = null)
	{
		TestGame.StartServer();
		string data = TestGame.Start();
		// Runs after the device starts and before the scene loads, so the map reads these values
		// on entering.
		save?.Invoke(CloudPlayerPrefs.Ptr());
		Engine.LoadScene("WorldMap");
		Engine.Frame(2);
		return data;
	}

	private static string Text(string path)
	{
		// Fails when the path is not found. Shown returns false instead.
		return GameObject.Find(path).GetComponent<TextMeshPro>().text;
	}

	private static bool Shown(string path)
	{
		GameObject go = GameObject.Find(path);
		return go != null && go.activeInHierarchy;
	}

	private static int Today()
	{
		// Whole days since the epoch: 86400 seconds per day, so a stamp of 172800 gives day 2.
		return CloudPlayerPrefs.TimeStamp() / 86400;
	}

	[Fact]
	public void EnterShowsLabelsCountsUpIcecreamsChecksAchievementsGivesTheSpecialRewardAtTheLastLevel()
	{
		StartMap(p =>
		{
			Icecream.SessionIcecreams = 30;
			for (int i = 1; i <= 17; i++) LevelManager.SetRating(i, 3);
			p.SetInt("icecreams", 530);
			p.SetInt("previousPlayedLevel", 28);
			CloudPlayerPrefs.SharedPtr().SetInt("specialRewardAndroid", 1);
		});

		// 17 levels rated 3 stars give 51.
		Assert.Equal("51/186", Text("HUDCamera/Stars/Label"));
		Assert.True(AchievementManager.Ptr().GetAchievement("THREE_STARS2").IsCompleted());
		Assert.StartsWith("20/", Text("HUDCamera/Buttons/Achievements/Points"));
		// The label starts at 530 − 30 = 500 and counts up the session icecreams; after that, the
		// special reward brings it to 1530, which is 1000 more.
		Assert.Equal("500", Text("HUDCamera/Icecreams/Label"));
		// previousPlayedLevel 28 sets where the camera starts.
		Assert.Equal(new Vector3(0, 6, -10), Camera.main.transform.position);
		Assert.NotNull(GameObject.Find("ThankYouForPurchaseIcecreamPopup(Clone)"));

		Engine.RunSeconds(3f);
		Assert.Equal("1530", Text("HUDCamera/Icecreams/Label"));
		Assert.Equal(1, CloudPlayerPrefs.Ptr().GetInt("receivedSpecialReward", 0));
	}

	[Fact]
	public void OneFingerPansWithInertiaTwoFingersZoomAndTheMapStaysInsideItsBorders()
	{
		StartMap();
		Camera cam = Camera.main;
		float start = cam.transform.position.x;
		// Dragging 200 px left moves the camera more than 2 units right. The frames after release
		// must carry it further.
		Engine.Drag(640, 360, 440, 360);
		float released = cam.transform.position.x;
		Assert.True(released > start + 2f);
		Engine.Frame(30);
		Assert.True(cam.transform.position.x > released);

		Engine.Touch(new Vector2(590, 360), new Vector2(690, 360));
		Engine.Frame();
		// The fingers go from 100 px to 200 px apart. This pinch must leave the view at size 4.
		Engine.Touch(new Vector2(540, 360), new Vector2(740, 360));
		Engine.Frame();
		Engine.Release();
		Engine.Frame(2);
		Assert.Equal(4f, cam.orthographicSize, 3);

		// Dragged past the limit 8% inside the outer border, then eased back to it once the finger is up.
		float limit = 13f * 1.15f * 0.92f;
		// The limit is 13 × 1.15 × 0.92 ≈ 13.754; the outer border is 14.95. Four 1120 px drags
		// push the view's right edge (x + size × aspect) past the limit but not past the border.
		for (int i = 0; i < 4; i++) Engine.Drag(1200, 360, 80, 360);
		Assert.InRange(cam.transform.position.x + cam.orthographicSize * cam.aspect, limit + 0.1f, 13f * 1.15f + 0.001f);
		Engine.Frame(120);
		// After 120 frames with no finger down, the edge has eased back to 13.754.
		Assert.Equal(limit, cam.transform.position.x + cam.orthographicSize * cam.aspect, 2);
	}

	[Fact]
	public void BuyingALevelSpendsItsPriceOpensItAndSaves()
	{
		string data = StartMap(p => LevelManager.UnlockLevel(2));
		Tap("LevelPurchaseButton(Clone)");
		Assert.True(Shown("Level2/Label"));
		Assert.Null(GameObject.Find("LevelPurchaseButton(Clone)"));

		// The check runs on a fresh start from the saved data, so both the purchase and the 100
		// icecreams spent must have been saved.
		TestGame.Start(null, data);
		Assert.True(LevelManager.IsLevelPurchased(2));
		Assert.Equal(400, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
	}

	[Fact]
	public void LevelPriceComesFromTheSharedListAndIsOneIcecreamInTheFullGame()
	{
		StartMap(p => LevelManager.UnlockLevel(3));
		Assert.Equal("125", Text("Level3/LevelPurchaseButton(Clone)/Price"));

		// Calling StartMap again restarts the server and the device, so this map sees only the new
		// save values.
		StartMap(p => { LevelManager.UnlockLevel(3); p.SetInt("UNLOCK_ALL", 1); });
		// With UNLOCK_ALL set, the same level shows a price of 1.
		Assert.Equal("1", Text("Level3/LevelPurchaseButton(Clone)/Price"));
	}

	[Fact]
	public void LevelPurchaseIsRefusedWithoutEnoughIcecreams()
	{
		StartMap(p => { LevelManager.UnlockLevel(2); p.SetInt("icecreams", 99); });
		Tap("LevelPurchaseButton(Clone)");
		Assert.NotNull(GameObject.Find("NoIcecreamPopup(Clone)"));
		Assert.False(LevelManager.IsLevelPurchased(2));
		// The refused purchase shows a popup and leaves the 99 icecreams untouched.
		Assert.Equal(99, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
	}

	[Fact]
	public void TappingAnOpenLevelSavesItAndRequestsItsScene()
	{
		string data = StartMap(p => { LevelManager.UnlockLevel(2); LevelManager.SetLevelPurchased(2); });
		Tap("Level2");
		Engine.RunSeconds(0.5f);
		// No level scene is loadable here, so the printed load failure is what proves the scene
		// was requested.
		Assert.True(TestGame.Printed("Scene 'level2' couldn't be loaded"));
		Assert.Equal(2, LevelManager.currentLevel);

		TestGame.Start(null, data);
		Assert.Equal(2, CloudPlayerPrefs.Ptr().GetInt("previousPlayedLevel", 1));
	}

	[Fact]
	public void BuyingALevelPackOpensItsLevels()
	{
		StartMap(p =>
		{
			LevelManager.UnlockLevel(10);
			LevelManager.SetRating(10, 2);
			p.SetInt("icecreams", 1200);
			p.SetInt("previousPlayedLevel", 41);
		});
		Assert.Equal("1000", Text("LevelPack1/BuyPack1/Price"));
		Assert.False(Shown("LevelPack2/BuyPack2"));

		Tap("BuyPack1");
		// 1200 − 1000 = 200. The pack opens levels 41–44 but not 45.
		Assert.Equal(200, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
		for (int level = 41; level <= 44; level++)
		{
			Assert.False(LevelManager.IsLevelLocked(level));
			Assert.True(LevelManager.IsLevelPurchased(level));
		}
		Assert.True(Shown("Level44/Label"));
		Assert.False(LevelManager.IsLevelPurchased(45));
	}

	[Fact]
	public void BonusLevelShowsOnceItsLevelIsRatedUnlocksWithKeysAndStarts()
	{
		StartMap(p => { for (int i = 1; i <= 3; i++) LevelManager.SetKeyForLevel(i); });
		// Keys for levels 1–3 are set, but the bonus stays hidden until level 3 has a rating.
		Assert.Equal("levelHidden", GameObject.Find("Bonus100").GetComponent<tk2dSprite>().spriteName);

		LevelManager.SetRating(3, 1);
		Engine.Frame();
		Assert.Equal("3", Text("Bonus100/Unlock100/Price"));

		Tap("Unlock100");
		Assert.False(LevelManager.IsLevelLocked(100));
		// The unlock costs the three keys, leaving none.
		Assert.Equal(0, CloudPlayerPrefs.Ptr().GetInt("keysUsable", -1));
		Assert.True(AchievementManager.Ptr().GetAchievement("UNLOCK_BONUS_LEVEL").IsCompleted());

		Tap("Bonus100");
		Engine.RunSeconds(0.5f);
		Assert.True(TestGame.Printed("Scene 'bonus100' couldn't be loaded"));
	}

	[Fact]
	public void BonusUnlockIsRefusedWithoutEnoughKeys()
	{
		// Only two keys against a price of three.
		StartMap(p => { LevelManager.SetRating(3, 1); LevelManager.SetKeyForLevel(1); LevelManager.SetKeyForLevel(2); });
		Tap("Unlock100");
		Assert.NotNull(GameObject.Find("KeyPopup(Clone)"));
		Assert.True(LevelManager.IsLevelLocked(100));
	}

	[Fact]
	public void DailyBonusOnANewDayGivesTheDaysIcecreamsAndDayFiveOpensLevel50()
	{
		// A streak of 4 last collected yesterday makes today day 5.
		string data = StartMap(p => { p.SetInt("dailybonus_latest", Today() - 1); p.SetInt("dailybonus", 4); });
		Assert.True(Shown("HUDCamera/DailyBonus(Clone)/Day4/Collected"));
		Assert.False(Shown("HUDCamera/DailyBonus(Clone)/Day5/Collected"));

		Tap("Collect");
		Engine.Frame(2);
		Assert.Null(GameObject.Find("DailyBonus(Clone)"));
		Assert.True(Shown("Day5Level/Label"));

		TestGame.Start(null, data);
		// Read after a restart, so the day's icecreams, the streak and level 50 must all have been
		// saved.
		Assert.Equal(800, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
		Assert.Equal(5, CloudPlayerPrefs.Ptr().GetInt("dailybonus", 0));
		Assert.Equal(Today(), CloudPlayerPrefs.Ptr().GetInt("dailybonus_latest", 0));
		Assert.True(LevelManager.IsLevelPurchased(50));
	}

	[Fact]
	public void DailyBonusStreakGrowsOnTheNextDayAndStartsOverAfterAMissedDay()
	{
		TestGame.Start();
		int given = 0;
		Action<int> onGiven = day => given = day;
		// The event is static, so the handler is removed in finally to keep it from firing in
		// later tests.
		DailyBonus.OnBonusGiven += onGiven;
		try
		{
			CloudPlayerPrefs.Ptr().SetInt("dailybonus", 2);
			CloudPlayerPrefs.Ptr().SetInt("dailybonus_latest", Today() - 1);
			Assert.True(DailyBonus.Check());
			Assert.Equal(3, DailyBonus.GetBonusDay());
			Assert.Equal(3, given);

			// Two days ago means a day was missed, so the streak starts over at 1.
			CloudPlayerPrefs.Ptr().SetInt("dailybonus_latest", Today() - 2);
			Assert.True(DailyBonus.Check());
			Assert.Equal(1, given);

			// Reset first, so a stale value of 1 can't pass the no-event check.
			given = 0;
			CloudPlayerPrefs.Ptr().SetInt("dailybonus_latest", Today());
			Assert.False(DailyBonus.Check());
			Assert.Equal(0, given);
		}
		finally
		{
			DailyBonus.OnBonusGiven -= onGiven;
		}
	}

	[Fact]
	public void EscapeWaitsForAnOpenPopupThenSavesAndGoesToTheTitle()
	{
		string data = StartMap(p => LevelManager.SetRating(3, 1));
		Tap("Unlock100");
		// The key popup is open, so Escape must not leave the map.
		Engine.PressKey(KeyCode.Escape);
		Engine.RunSeconds(0.5f);
		Assert.Equal("WorldMap", Engine.CurrentScene);

		Tap("OkButton");
		// Changed after the map loaded, so finding 777 after the restart proves Escape saved
		// before leaving.
		CloudPlayerPrefs.Ptr().SetInt("icecreams", 777);
		Engine.PressKey(KeyCode.Escape);
		Engine.RunSeconds(0.5f);
		Assert.Equal("mainmenu", Engine.CurrentScene);

		TestGame.Start(null, data);
		Assert.Equal(777, CloudPlayerPrefs.Ptr().GetInt("icecreams", 500));
	}
}
