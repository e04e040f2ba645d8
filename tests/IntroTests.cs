/*
 * Most tests load a scene through TestGame.Start and then drive it with taps, key presses and
 * timed runs of the Engine harness. They decide what happened from the current scene, log lines in
 * Engine.Output and the state of objects. The scene names checked are those the code asks to load.
 * One test reads a private static field by reflection to confirm that the loader's busy flag is
 * cleared after a failed load.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The story intro (scene intro1) and the debug scenes.</summary>
public class IntroTests
{
	/// <summary>Which intro images are still under their black cover.</summary>
	private static bool[] Covered()
	{
		// The order Image1, Image2, Image3 fixes the array order; true means that image's renderer
		// is still drawing.
		return new[] { "Image1", "Image2", "Image3" }.Select(n => GameObject.Find(n).GetComponent<Renderer>().enabled).ToArray();
	}

	[Fact]
	public void ImagesFadeInTurnATapSkipsToTheNextAndNextLoadsTheMap()
	{
		TestGame.Start("intro1");
		Engine.RunSeconds(1f);
		// One second shows only the first image.
		Assert.Equal(new[] { false, true, true }, Covered());

		// The centre of a 1280x720 screen, away from any button, skips to the next image instead
		// of waiting.
		Engine.Tap(640, 360);
		Engine.RunSeconds(0.5f);
		Assert.Equal(new[] { false, false, true }, Covered());

		Engine.RunSeconds(3f);
		Assert.Equal(new[] { false, false, false }, Covered());
		// Clearing the log makes the next Printed check see only the load asked for by Next.
		Engine.Output.Clear();
		Assert.True(Engine.TapObject("Next"));
		Engine.RunSeconds(0.5f);
		Assert.True(TestGame.Printed("WorldMap"));
	}

	[Fact]
	public void IntroSkipLoadsTheMapAndEscapeGoesBackToTheTitle()
	{
		TestGame.Start("intro1");
		Engine.Frame();
		Assert.True(Engine.TapObject("Skip"));
		Assert.True(TestGame.Printed("WorldMap"));

		// The server is started again and the scene reloaded, so the Escape check begins from a
		// fresh intro.
		TestGame.StartServer();
		TestGame.Start("intro1");
		Engine.Frame();
		Engine.PressKey(KeyCode.Escape);
		Engine.RunSeconds(0.5f);
		Assert.Equal("mainmenu", Engine.CurrentScene);
	}

	[Fact]
	public void DailyBonusTestShowsTheBonusDayOnANewDayAndItsButtonChecksAgain()
	{
		TestGame.Start();
		CloudPlayerPrefs.Ptr().SetInt("dailybonus", 2);
		// TimeStamp()/86400 counts whole days, so the latest bonus is set to yesterday; day 2
		// already given makes today day 3.
		CloudPlayerPrefs.Ptr().SetInt("dailybonus_latest", CloudPlayerPrefs.TimeStamp() / 86400 - 1);
		Engine.LoadScene("dailybonustest");
		Engine.Frame();
		Assert.Contains("Daily bonus given for day: 3, ", Engine.Dump());

		// Saving marks today as given, so pressing the button checks again and finds nothing.
		DailyBonus.SaveBonus();
		Engine.Click("Check bonus");
		Engine.Frame();
		Assert.Contains("No bonus today", Engine.Dump());
	}

	[Fact]
	public void PngTestingShowsTheStreamingAssetsImageAndRestarts()
	{
		TestGame.Start("pngtesting");
		Engine.Frame();
		Texture texture = GameObject.Find("Atlas").GetComponent<Renderer>().material.mainTexture;
		Assert.Equal(1, texture.width);
		Assert.Contains("StreamingAssets/atlas0.png.bytes", Engine.Dump());

		Engine.Click("restart");
		// Two load lines for pngtesting: one from the start and one from restart.
		Assert.Equal(2, Engine.Output.Count(l => l == "Loaded scene pngtesting"));
	}

	[Fact]
	public void BackToMenuLoadsTheIntroMenuOnEscape()
	{
		TestGame.Start();
		new GameObject("Back").AddComponent<BackTomenu>();
		Engine.Frame();
		Engine.PressKey(KeyCode.Escape);
		Assert.Equal("introMain", Engine.CurrentScene);
	}

	[Fact]
	public void LoadLevelFromWWWFailsOutsideThisMachineAndCanLoadAgain()
	{
		TestGame.Start("introMain");
		LoadLevelFromWWW loader = new GameObject("Loader").AddComponent<LoadLevelFromWWW>();
		// The private static flag loading is read through reflection, with no instance.
		FieldInfo loading = typeof(LoadLevelFromWWW).GetField("loading", BindingFlags.Static | BindingFlags.NonPublic);

		loader.Load();
		Engine.Frame(2);

		// The failed load must clear the flag so that Load can run again, and the scene stays at
		// introMain.
		Assert.False((bool)loading.GetValue(null));
		Assert.Equal("introMain", Engine.CurrentScene);
	}
}
