/*
 * Plays through the title screen, settings, info popup, credits, exit, support message and
 * localisation, mostly in this process on a new data folder. The first test also runs the host as
 * a separate process, then reopens the data folder it wrote to check what was saved. StartTitle
 * waits for the buttons to slide in; other tests start at the title this way, open menus by
 * tapping, and wait with RunSeconds for their animations before the next tap. Some tests change
 * statics, such as the system language or the credits' GameFinished flag, and reset them so later
 * tests are not affected.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>The title screen (scene mainmenu) and the credits.</summary>
public class TitleTests
{
	/// <summary>The title with its buttons slid in (they start below the screen).</summary>
	private static string StartTitle()
	{
		TestGame.StartServer();
		string data = TestGame.Start("mainmenu");
		// 2.5 seconds lets the title buttons finish sliding in from below the screen.
		Engine.RunSeconds(2.5f);
		return data;
	}

	/// <summary>Taps a slider at a fraction of its width.</summary>
	private static void TapSlider(string name, float fraction)
	{
		Transform slider = GameObject.Find(name).transform;
		// The slider is treated as 5 world units wide and centred on its position; a fraction of
		// 0.75 taps 1.25 units right of centre.
		Vector3 p = Camera.main.WorldToScreenPoint(slider.position + new Vector3((fraction - 0.5f) * 5f, 0, 0));
		Engine.Tap(p.x, p.y);
	}

	[Fact]
	public void StartLogsInLoadsSavesAchievementsAndTextsAndPlaysMenuMusic()
	{
		string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		// A separate process gives a true first start; "frames 10" runs it and the dump prints the
		// music source checked below.
		string output = TestGame.RunHost("mainmenu", data, "frames 10", "dump SoundManager(Clone)");

		Assert.Contains("Loaded scene mainmenu", output);
		Assert.Contains("Login successful! Player id:", output);
		Assert.Contains("shared loaded from cloud", output);
		Assert.Contains("personal loaded from cloud", output);
		Assert.Contains("Social auth: failed", output);
		Assert.Contains("Achievements loaded", output);
		Assert.Contains("loading localization Localization/english", output);
		Assert.Contains("Error: Platform not supported", output);
		Assert.Contains("Music [AudioSource playing menuMusic]", output);
		Assert.DoesNotContain("Exception", output);

		TestGame.Start(null, data);
		// Reopening the host's data folder shows that the login saved a player id.
		Assert.True(PlayerPrefs.GetInt("player_id", 0) > 0);

		// StartTitle uses a new data folder, so these checks describe a new device.
		StartTitle();
		Assert.False(LevelManager.IsLevelLocked(1));
		Assert.True(LevelManager.IsLevelPurchased(1));
		Assert.True(Unibiller.Initialised);
	}

	[Fact]
	public void PlayShowsTheIntroTheFirstTimeAndTheMapAfter()
	{
		StartTitle();
		Tap("Play");
		Engine.RunSeconds(0.5f);
		Assert.Equal("intro1", Engine.CurrentScene);
		// The first Play saves show_intro as 0, so the second Play goes to the map.
		Assert.Equal(0, CloudPlayerPrefs.Ptr().GetInt("show_intro", 1));

		Engine.LoadScene("mainmenu");
		Engine.RunSeconds(2.5f);
		Tap("Play");
		Engine.RunSeconds(0.5f);
		Assert.Equal("WorldMap", Engine.CurrentScene);
	}

	[Fact]
	public void SoundMenuMutesAndSlidesTheVolumesAndSavesThemOnClose()
	{
		string data = StartTitle();
		Tap("Settings");
		Engine.RunSeconds(1f);
		Tap("SoundButton");
		Engine.RunSeconds(1.5f);

		Tap("SoundMute");
		Assert.Equal(0f, PlayerPrefs.GetFloat("volume_sound", -1f));
		Assert.Equal(0f, SoundManager.Ptr().soundSource.volume);
		Assert.Equal("sound_off", GameObject.Find("SoundMute").GetComponent<tk2dSprite>().spriteName);
		Tap("SoundMute");
		// Unmuting restores 0.5, which here is the default sound volume.
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("volume_sound", -1f));

		TapSlider("MusicSlider", 0.75f);
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("volume_music", -1f), 3);
		// The source plays at the square of the slider value: 0.75 times 0.75 is 0.5625.
		Assert.Equal(0.75f * 0.75f, SoundManager.Ptr().musicSource.volume, 3);

		Engine.PressKey(KeyCode.Escape);
		Engine.RunSeconds(0.5f);
		Assert.Null(GameObject.Find("SoundMenu(Clone)"));
		// Escape closes the open menu and must not quit the game.
		Assert.False(Engine.QuitRequested);

		// Reopening the same data folder shows that the music volume was saved when the menu
		// closed.
		TestGame.Start(null, data);
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("volume_music", -1f), 3);
	}

	[Fact]
	public void InfoPopupOpensPagesFailsToRestoreClosesAndOpensTheCredits()
	{
		StartTitle();
		Tap("Settings");
		Engine.RunSeconds(1f);
		Tap("InfoButton");
		Engine.RunSeconds(1.5f);

		Tap("Privacy");
		Assert.True(TestGame.Printed("OpenURL https://games.example/privacy"));
		Tap("Support");
		Assert.True(TestGame.Printed("OpenURL https://games.example/contact-support?your-device="));

		Tap("Restore");
		// Restore fails in this environment and shows PurchaseFailed.
		Engine.Frame(3);
		Assert.NotNull(GameObject.Find("PurchaseFailed(Clone)"));
		Tap("OkButton");
		Engine.Frame(2);
		Assert.Null(GameObject.Find("PurchaseFailed(Clone)"));

		Tap("Close");
		Engine.RunSeconds(0.5f);
		Assert.Null(GameObject.Find("InfoPopup(Clone)"));

		// The extra 1.5 seconds let the closing animations finish before Settings is tapped again.
		Engine.RunSeconds(1.5f);
		Tap("Settings");
		Engine.RunSeconds(1f);
		Tap("InfoButton");
		Engine.RunSeconds(1.5f);
		Tap("Credits");
		Assert.Equal("credits", Engine.CurrentScene);
	}

	[Fact]
	public void CreditsScrollEarnTheirAchievementsAndGoBackToTheTitle()
	{
		TestGame.StartServer();
		TestGame.Start("credits");
		// Eleven seconds of scrolling earn WATCH_CREDITS.
		Engine.RunSeconds(11f);
		Assert.True(AchievementManager.Ptr().GetAchievement("WATCH_CREDITS").IsCompleted());
		Assert.NotNull(GameObject.Find("CreditsBackground(Clone)"));

		// With GameFinished set, the credits show the game-finished background and FINISH_BOSS,
		// and loading the scene clears the flag.
		Credits.GameFinished = true;
		Engine.LoadScene("credits");
		Engine.Frame(2);
		Assert.False(Credits.GameFinished);
		Assert.True(AchievementManager.Ptr().GetAchievement("FINISH_BOSS").IsCompleted());
		Assert.NotNull(GameObject.Find("GameFinishedBackground(Clone)"));
		Assert.Null(GameObject.Find("CreditsBackground(Clone)"));

		Tap("Back");
		Engine.RunSeconds(0.5f);
		Assert.Equal("mainmenu", Engine.CurrentScene);

		Engine.LoadScene("credits");
		Engine.Frame(2);
		Engine.PressKey(KeyCode.Escape);
		Engine.RunSeconds(0.5f);
		Assert.Equal("mainmenu", Engine.CurrentScene);
	}

	[Fact]
	public void FacebookOpensThePageAndEscapeQuitsAfterTryingTheExitAd()
	{
		StartTitle();
		Tap("Facebook");
		Assert.True(TestGame.Printed("OpenURL https://www.facebook.com/samplestudio"));
		CloudPlayerPrefs.SharedPtr().SetInt("SHOW_EXIT_AD", 0);
		// Clearing the output first means the Escape press must print only Application.Quit, so no
		// exit ad was tried.
		Engine.Output.Clear();
		Engine.PressKey(KeyCode.Escape);
		Assert.True(Engine.QuitRequested);
		Assert.Equal(new[] { "Application.Quit" }, Engine.Output);

		StartTitle();
		CloudPlayerPrefs.SharedPtr().SetInt("SHOW_EXIT_AD", 1);
		Engine.Output.Clear();
		Engine.PressKey(KeyCode.Escape);
		int ad = Engine.Output.IndexOf("Error: Platform not supported");
		// With the ad on, its failed attempt is printed before the quit.
		Assert.True(ad >= 0 && ad < Engine.Output.IndexOf("Application.Quit"));

		TestGame.Start("credits");
		Engine.Frame(2);
		Tap("Facebook");
		Assert.True(TestGame.Printed("OpenURL https://www.facebook.com/samplestudio"));
	}

	/// <summary>Holds three fingers on the title for five seconds, then types the message on the keyboard that opens.</summary>
	private static void SendToSupport(string message)
	{
		Engine.Touch(new Vector2(100, 600), new Vector2(200, 600), new Vector2(300, 600));
		// 5.5 seconds is longer than the five-second hold, so the keyboard opens before the
		// fingers are released.
		Engine.RunSeconds(5.5f);
		Engine.Release();
		Engine.Type(message);
		Engine.Frame(2);
	}

	[Fact]
	public void ThreeFingersHeldFiveSecondsSendAMessageToSupportAndShowTheThanks()
	{
		StartTitle();
		// A unique message keeps the check on the shared support file from matching an earlier
		// run.
		string message = "The game froze " + Guid.NewGuid();
		SendToSupport(message);

		// The server stores each message after a tab and ends it with a newline.
		Assert.Contains("\t" + message + "\n", File.ReadAllText(Path.Combine(TestGame.ServerData, "support.txt")));
		Assert.NotNull(GameObject.Find("ContactSupportSuccess(Clone)"));
		Tap("OkButton");
		Engine.Frame(2);
		Assert.Null(GameObject.Find("ContactSupportSuccess(Clone)"));
	}

	[Fact]
	public void EmptySupportMessageShowsTheFailure()
	{
		StartTitle();
		// An empty message is refused with the failure popup.
		SendToSupport("");

		Assert.NotNull(GameObject.Find("ContactSupportFailure(Clone)"));
		Assert.Null(GameObject.Find("ContactSupportSuccess(Clone)"));
	}

	[Fact]
	public void TextsComeFromTheSystemLanguageThenEnglishAndAMissingKeyShowsXXXX()
	{
		// The system language is a static, so the finally restores English even when an assertion
		// fails.
		Application.systemLanguage = SystemLanguage.Finnish;
		try
		{
			StartTitle();
			Assert.Equal("Pelaa", GameObject.Find("Play/Label").GetComponent<TMPro.TextMeshPro>().text);
			// POINTS has no Finnish text, so it falls back to the English "pts"; a key missing
			// everywhere shows XXXX.
			Assert.Equal("pts", Localization.GetLocalizedString("POINTS"));
			Assert.Equal("XXXX", Localization.GetLocalizedString("NO_SUCH_KEY"));
		}
		finally
		{
			Application.systemLanguage = SystemLanguage.English;
		}
		TestGame.Start("mainmenu");
		Engine.Frame(2);
		Assert.Equal("Play", GameObject.Find("Play/Label").GetComponent<TMPro.TextMeshPro>().text);
		Assert.Equal("XXXX", Localization.GetLocalizedString("NO_SUCH_KEY"));
	}
}
