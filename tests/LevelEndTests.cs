using UnityEngine;
using Xunit;

/// <summary>Losing, pausing and finishing a level: the failed popup, the pause menu and the score menu (jobs J28-J30).</summary>
public class LevelEndTests
{
	private static void Tap(string name)
	{
		Assert.True(Engine.TapObject(name), name + " is not on screen");
	}

	/// <summary>True once the game asked for the scene, whether or not it has a setup here.</summary>
	private static bool Asked(string scene)
	{
		return TestGame.Printed("Loaded scene " + scene) || TestGame.Printed("Scene '" + scene + "'");
	}

	private static void StartGame()
	{
		TestGame.StartServer();
		TestGame.Start();
	}

	/// <summary>The score menu of a level finished with these ice creams and key, its buttons slid in.</summary>
	private static void FinishLevel(int level, int icecreams, bool key)
	{
		LevelManager.currentLevel = level;
		Icecream.SessionIcecreams = icecreams;
		Key.SessionCollected = key;
		StarValues.star2 = 10;
		StarValues.star3 = 20;
		Engine.LoadScene("scoremenu");
		Engine.RunSeconds(5f);
	}

	[Fact]
	public void AWorseRatingIsNotSaved()
	{
		StartGame();
		LevelManager.SetRating(5, 3);
		FinishLevel(5, 12, false);
		Assert.Equal(3, LevelManager.GetLevelRating(5));
	}

	[Fact]
	public void TheKeyIsSavedOnlyWhenCollected()
	{
		StartGame();
		FinishLevel(6, 0, false);
		Assert.Equal(0, CloudPlayerPrefs.Ptr().GetInt("key6", 0));
		Assert.Equal(0, CloudPlayerPrefs.Ptr().GetInt("keysUsable", 0));

		FinishLevel(6, 0, true);
		Assert.Equal(1, CloudPlayerPrefs.Ptr().GetInt("key6", 0));
		Assert.Equal(1, CloudPlayerPrefs.Ptr().GetInt("keysUsable", 0));
	}

	[Fact]
	public void ScoreMenuGoesBackToThePortalForSpecialLevelsAndToTheMapOtherwise()
	{
		StartGame();
		FinishLevel(1000, 0, false);
		Tap("Restart");
		Assert.True(Asked("special"));
		FinishLevel(1000, 0, false);
		Tap("Menu");
		Assert.True(Asked("PortalMenu"));

		FinishLevel(7, 0, false);
		Tap("Restart");
		Assert.True(Asked("level7"));
		FinishLevel(7, 0, false);
		Tap("Continue");
		Assert.True(Asked("WorldMap"));
	}
}
