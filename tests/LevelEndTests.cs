/*
 * Tests either set the static level-session state by hand and open the score menu, or play a
 * sample special level and lose or pause it through HUD taps. Asked checks which scene was
 * requested last, even when that scene cannot load in tests. Saved progress is read back through
 * CloudPlayerPrefs and LevelManager. Because the session fields are static, each test resets them
 * through FinishLevel, LevelTests.Play or the menus themselves.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>Losing, pausing and finishing a level: the failed popup, the pause menu and the score menu.</summary>
public class LevelEndTests
{
	/// <summary>True when the scene last asked for is this one, whether or not it has a setup here.</summary>
	private static bool Asked(string scene)
	{
		// Unity's "Scene '...'" error counts as a request too; Last throws if the log has neither
		// kind of line.
		string last = Engine.Output.Last(l => l.StartsWith("Loaded scene ") || l.Contains("Scene '"));
		return last == "Loaded scene " + scene || last.Contains("Scene '" + scene + "'");
	}

	private static void StartGame()
	{
		TestGame.StartServer();
		TestGame.Start();
	}

	/// <summary>The score menu of a level finished with these ice creams and key, its buttons slid in.</summary>
	private static void FinishLevel(int level, int icecreams, bool key)
	{
		// The fields are static, so each FinishLevel overwrites what the previous one left.
		LevelManager.currentLevel = level;
		Icecream.SessionIcecreams = icecreams;
		Key.SessionCollected = key;
		// With star thresholds of 10 and 20, 12 ice creams in the test below falls short of the
		// third star and cannot beat a stored rating of 3.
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
		// With no key collected, neither the per-level key6 entry nor the keysUsable counter is
		// written.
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
		// Level 1000 is a special level: Restart asks for the scene special and Menu for
		// PortalMenu, while an ordinary level 7 asks for level7 and WorldMap.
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

	/// <summary>Loses the three lives of the level: each death plays the life penguin, the last opens the failed popup after its delay.</summary>
	private static void LoseAllLives()
	{
		for (int i = 0; i < 3; i++)
		{
			Player.shared.Die();
			// 4.5 seconds covers the life penguin for each death and, after the third, the failed
			// popup's delay.
			Engine.RunSeconds(4.5f);
		}
	}

	[Fact]
	public void TheLastLifeOpensTheFailedPopupAndContinuePaysIcecreamsAndRespawnsAtTheCheckpoint()
	{
		// Each pass starts the run with a tap and lets it go on for seven seconds, long enough to
		// die and return; three passes use up the lives.
		LevelTests.Play(1001);
		for (int i = 0; i < 3; i++)
		{
			Engine.Tap(640, 360);
			Engine.RunSeconds(7f);
		}
		Assert.NotNull(LevelFailed.shared);
		// Continuing costs 30 ice creams.
		Assert.Equal("30", Object.FindObjectOfType<ContinuePenguin>().priceLabel.text);
		// Unity's implicit bool makes a missing object false: the HUD is hidden while the popup
		// shows.
		Assert.False(GameObject.Find("HUDCamera/LeftAnchor"));
		int icecreams = Icecreams();

		Tap("ContinuePenguin(Clone)");
		Assert.Equal(icecreams - 30, Icecreams());
		Assert.Null(GameObject.Find("FailedPopup(Clone)"));
		Assert.True(GameObject.Find("HUDCamera/LeftAnchor"));
		// The player reappears at the level 1001 checkpoint, (5,1,0).
		Assert.Equal(new Vector3(5, 1, 0), Player.shared.transform.position);
		Engine.RunSeconds(1f);
		Assert.False(GameObject.Find("HUDCamera/ScreenFade"));
		Engine.Tap(640, 360);
		Engine.RunSeconds(7f);
		// One more death after a continue does not open the popup again.
		Assert.Null(LevelFailed.shared);
	}

	[Fact]
	public void ContinueIsRefusedWithoutEnoughIcecreams()
	{
		LevelTests.Play(1001);
		Engine.Tap(640, 360);
		// The tap and 1.5 seconds carry the penguin past the checkpoint at x 5, which is what
		// makes a continue possible; without it the sad penguin shows instead.
		Engine.RunSeconds(1.5f);
		LoseAllLives();
		// One ice cream below the price of 30.
		CloudPlayerPrefs.Ptr().SetInt("icecreams", 29);
		Tap("ContinuePenguin(Clone)");
		Engine.Frame();
		Assert.NotNull(GameObject.Find("NoIcecreamPopup(Clone)"));
		Assert.Equal(29, Icecreams());
		Assert.NotNull(LevelFailed.shared);
	}

	[Fact]
	public void WithoutACheckpointTheSadPenguinShowsAndTheFailedPopupGoesBackToThePortalOrTheMap()
	{
		LevelTests.Play(1001);
		LoseAllLives();
		Assert.NotNull(GameObject.Find("SadPenguin(Clone)"));
		Assert.Null(GameObject.Find("ContinuePenguin(Clone)"));
		Tap("Back");
		Assert.True(Asked("PortalMenu"));

		LevelTests.Play(1001);
		LoseAllLives();
		Tap("Restart");
		Engine.Frame(3);
		Assert.Equal("special", Engine.CurrentScene);
		Assert.Null(LevelFailed.shared);

		LoseAllLives();
		// Switching to an ordinary level number sends Back to the world map instead of the portal.
		LevelManager.currentLevel = 7;
		Tap("Back");
		Assert.True(Asked("WorldMap"));
	}

	[Fact]
	public void ThePauseButtonOrEscapePausesAndItsButtonsContinueOpenTheSoundMenuRestartAndGoBack()
	{
		LevelTests.Play(1000);
		Engine.Tap(640, 360);
		Engine.Frame(60);
		Tap("PauseButton");
		Engine.RunSeconds(1.5f);
		Assert.True(DeltaTime.IsPaused());
		float x = Player.shared.transform.position.x;
		// The third-star label shows 6, the star3 value of level 1000.
		Assert.Equal("6", GameObject.Find("PauseStars(Clone)/Star3/Label").GetComponent<TMPro.TextMeshPro>().text);

		Tap("SoundButton(Clone)");
		Engine.RunSeconds(1.5f);
		Tap("SoundMute");
		Tap("OkButton");
		// Muting stores a sound volume of 0.
		Assert.Equal(0f, PlayerPrefs.GetFloat("volume_sound", 1f));
		Engine.RunSeconds(1.5f);
		Tap("ContinueButton(Clone)");
		Assert.False(DeltaTime.IsPaused());
		Engine.Frame(10);
		// Frames run again after Continue, so the penguin moves on.
		Assert.True(Player.shared.transform.position.x > x);

		Engine.PressKey(KeyCode.Escape);
		Engine.RunSeconds(1.5f);
		Tap("RestartButton(Clone)");
		Assert.Equal("special", Engine.CurrentScene);
		Assert.False(DeltaTime.IsPaused());
		Engine.Tap(640, 360);
		Engine.Frame(170);
		// 170 frames after the restart reach the key in level 1000.
		Assert.True(Key.SessionCollected);

		Engine.PressKey(KeyCode.Escape);
		Engine.RunSeconds(1.5f);
		Tap("MenuButton(Clone)");
		Assert.True(Asked("PortalMenu"));
		Assert.Equal(0, Icecream.SessionIcecreams);
		// Leaving through the menu resets the session's ice creams and key.
		Assert.False(Key.SessionCollected);
	}

	[Fact]
	public void TheGoalOpensTheScoreMenuWhichSavesTheLevelAddsTheIcecreamsAndGoesBackToThePortal()
	{
		LevelTests.Play(1000);
		// said marks the log position so only lines written after it are searched below.
		int icecreams = Icecreams(), said = Engine.Output.Count;
		Engine.Tap(640, 360);
		// Same timing as the run test in LevelTests: a held jump after 269 frames clears the wall
		// and reaches the goal.
		Engine.Frame(269);
		Engine.Touch(new Vector2(640, 360));
		Engine.Frame(30);
		Engine.Release();
		Engine.RunSeconds(8f);
		Assert.Equal("scoremenu", Engine.CurrentScene);
		// Six ice creams reach star3 (6), giving rating 3, and they are added to the saved total.
		Assert.Equal(icecreams + 6, Icecreams());
		Assert.Equal(3, LevelManager.GetLevelRating(1000));
		Assert.Equal(1, CloudPlayerPrefs.Ptr().GetInt("key1000", 0));
		Assert.True(AchievementManager.Ptr().GetAchievement("THREE_STARS1_SPECIAL").IsCompleted());
		Assert.Contains("personal saved to cloud: ok", Engine.Output.Skip(said));

		Engine.RunSeconds(5f);
		Assert.Equal("6", GameObject.Find("BalloonBase/Icecreams/Count").GetComponent<TMPro.TextMeshPro>().text);
		// The ice cream counter opens the shop popup.
		Tap("Icecreams");
		Assert.NotNull(GameObject.Find("ShopPopup(Clone)"));
		Tap("Continue");
		Assert.True(Asked("PortalMenu"));
	}
}
