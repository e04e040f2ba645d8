/*
 * Covers the portal menu of special levels: listing, buying with ice creams, offline fallback to a
 * cached list, and downloading, versioning and unpacking level files. Tests either enter through
 * the world map or load PortalMenu directly after starting the server and a new data folder. Each
 * item is located by its label, and a button's state is read from whether its child object is
 * active. A play tap is checked in two steps: after one frame the compressed level file and its
 * version are saved, and a couple of frames later the special scene has been requested.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>The portal, the special levels of the server stand-in in PortalMenu.</summary>
public class PortalTests
{
	/// <summary>PortalMenu with the list of levels loaded.</summary>
	private static void OpenMenu()
	{
		Engine.LoadScene("PortalMenu");
		// Three frames give the menu time to fetch and build its list of levels.
		Engine.Frame(3);
	}

	private static Transform Item(int level)
	{
		// The labels count from 1 at level 1000: level 1000 is "Special 1" and level 1001 is
		// "Special 2". Single fails the test when zero or several items match.
		return Object.FindObjectsOfType<PortalMenuItem>().Single(i => i.idLabel.text == "Special " + (level - 999)).transform;
	}

	private static bool Shown(int level, string part)
	{
		return Item(level).Find(part).gameObject.activeSelf;
	}

	/// <summary>The scene was asked for: loaded, or reported as having no setup.</summary>
	private static bool Requested(string scene)
	{
		// Either message counts, so the check holds whether or not the special scene can be loaded
		// here.
		return TestGame.Printed("Loaded scene " + scene) || TestGame.Printed("Scene '" + scene + "' couldn't be loaded");
	}

	private static string LevelPath(string data, int level)
	{
		return Path.Combine(data, "SpecialLevels", "special" + level + ".xml");
	}

	/// <summary>A level file as if downloaded before.</summary>
	private static void WriteLevel(string data, int level)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(LevelPath(data, level)));
		File.WriteAllText(LevelPath(data, level), "<special_level/>");
	}

	/// <summary>Play on the first bought level: one frame after the tap its file and version are stored, then special is asked for.</summary>
	private static void PlayDownloads(string data, int level, int version)
	{
		OpenMenu();
		Tap("Play");
		Engine.Frame();
		// The download is saved next to the level path with ".compressed" appended.
		Assert.True(File.Exists(LevelPath(data, level) + ".compressed"));
		Assert.Equal(version, CloudPlayerPrefs.Ptr().GetInt("special" + level + "version", 0));
		Engine.Frame(2);
		Assert.True(Requested("special"));
	}

	[Fact]
	public void PortalListsBuysAndDownloadsSpecialLevels()
	{
		WorldMapTests.StartMap();
		// On a new map the portal is hidden; the second start with level 21 unlocked brings it up.
		Assert.False(Object.FindObjectOfType<Portal>().portalRoot.activeSelf);
		string data = WorldMapTests.StartMap(p =>
		{
			LevelManager.UnlockLevel(21);
			// A rating of 2 on level 1000 should show as the "levelStar2" sprite on its item.
			LevelManager.SetRating(1000, 2);
			p.SetInt("previousPlayedLevel", 21);
		});
		Tap("Root");
		Engine.RunSeconds(0.5f);
		Assert.Equal("PortalMenu", Engine.CurrentScene);

		Engine.Frame(2);
		Assert.Equal("levelStar2", Item(1000).Find("Star").GetComponent<tk2dSprite>().spriteName);
		Tap("Buy");
		Assert.True(Shown(1000, "Play"));
		Assert.True(Shown(1001, "Buy"));
		// Buying level 1000 takes 20 ice creams from the new save's 500, leaving 480; level 1001
		// still offers Buy.
		Assert.Equal(480, CloudPlayerPrefs.Ptr().GetInt("icecreams", 0));

		// UnlockAll is a real-money purchase, which the test expects to end in PurchaseFailed.
		Tap("UnlockAll");
		Engine.Frame(3);
		Assert.NotNull(GameObject.Find("PurchaseFailed(Clone)"));
		Tap("OkButton");
		Tap("Back");
		Engine.RunSeconds(0.5f);
		Assert.Equal("WorldMap", Engine.CurrentScene);
		// The 2 stars earned on level 1000 appear in the portal's count on the map.
		Assert.Equal("2/6", GameObject.Find("Portal/Root/Stars").GetComponent<tk2dTextMesh>().text);

		PlayDownloads(data, 1000, 1);
	}

	[Fact]
	public void ListComesFromTheCacheWhenTheServerIsDownAndOffersOnlyDownloadedLevels()
	{
		TestGame.StartServer();
		string data = TestGame.Start();
		CloudPlayerPrefs.Ptr().SetInt("inapp_SPECIAL1000", 1);
		CloudPlayerPrefs.Ptr().SetInt("inapp_SPECIAL1001", 1);
		WriteLevel(data, 1000);
		// Opening the menu once with the server reachable lets the list be cached before the
		// server becomes unreachable.
		OpenMenu();

		// Port 1 on loopback is treated here as a server that does not answer, so the menu has to
		// fall back to the cached list.
		VelviTix.baseURL = "http://127.0.0.1:1";
		try
		{
			OpenMenu();
		}
		finally
		{
			// The finally resets the static base URL so that later tests do not inherit the
			// unreachable address.
			VelviTix.baseURL = string.Empty;
		}
		Assert.True(Shown(1000, "Play"));
		// Level 1001 is bought but has no level file, so offline it shows Offline instead of Play;
		// level 1000 has a file and can be played.
		Assert.True(Shown(1001, "Offline"));
		Assert.False(Shown(1001, "Play"));
	}

	[Fact]
	public void PurchaseIsRefusedWithoutEnoughIceCreams()
	{
		TestGame.StartServer();
		TestGame.Start();
		CloudPlayerPrefs.Ptr().SetInt("icecreams", 10);
		OpenMenu();
		Tap("Buy");

		Assert.NotNull(GameObject.Find("NoIcecreamPopup(Clone)"));
		Assert.Equal(10, CloudPlayerPrefs.Ptr().GetInt("icecreams", 0));
		// With 10 ice creams the 20-ice-cream level cannot be bought, so the count stays at 10 and
		// Play stays hidden.
		Assert.False(Shown(1000, "Play"));
	}

	/// <summary>A new device that bought level 1001 and downloaded its version 1; the server has version 2.</summary>
	private static string StartWithVersion1Of1001()
	{
		TestGame.StartServer();
		string data = TestGame.Start();
		CloudPlayerPrefs.Ptr().SetInt("inapp_SPECIAL1001", 1);
		CloudPlayerPrefs.Ptr().SetInt("special1001version", 1);
		WriteLevel(data, 1001);
		return data;
	}

	[Fact]
	public void NewerVersionOfADownloadedLevelIsDownloadedAgain()
	{
		string data = StartWithVersion1Of1001();
		// Version 1 is saved for level 1001, so a tap on Play must download the new file and save
		// version 2.
		PlayDownloads(data, 1001, 2);
	}

	[Fact]
	public void AFailedDownloadWritesNothingAndKeepsTheOldVersion()
	{
		string data = StartWithVersion1Of1001();
		OpenMenu();
		// The private download URL of item 1001 is set through reflection to an address that does
		// not answer.
		typeof(PortalMenuItem).GetField("bundleURL", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Item(1001).GetComponent<PortalMenuItem>(), "http://127.0.0.1:1/special1001.txt");
		Tap("Play");
		Engine.Frame(3);
		Assert.False(File.Exists(LevelPath(data, 1001) + ".compressed"));
		Assert.Equal(1, CloudPlayerPrefs.Ptr().GetInt("special1001version", 0));
		// The stored version 1 and its old file are kept, and the special scene is still
		// requested.
		Assert.True(Requested("special"));
	}

	[Fact]
	public void ArchiveFromTheServerIsUnpackedAsPacked()
	{
		TestGame.StartServer();
		string data = TestGame.Start();
		// Builds level 1999 on the server from five files; the finally deletes the folder so no
		// other test sees it.
		string level = Path.Combine(TestGame.ServerData, "special_levels", "1999");
		string[] files = { "special1999.xml", "special1999.xml.ground", "special1999.xml.foreground", "level.json", "picture.png" };
		Directory.CreateDirectory(level);
		foreach (string file in files) File.WriteAllText(Path.Combine(level, file), file == "level.json" ? "{}" : "content of " + file);
		try
		{
			VelviTix.Ptr();
			WWW www = new WWW(VelviTix.GetBackendURL("/hp_special_levels/levels/special1999.txt"));
			Directory.CreateDirectory(Path.Combine(data, "SpecialLevels"));
			// The server's archive bytes are saved where the portal would save a download, then
			// unpacked.
			File.WriteAllBytes(LevelPath(data, 1999) + ".compressed", www.bytes);
		}
		finally
		{
			Directory.Delete(level, true);
		}
		SpecialLevelImporter.Decompress(LevelPath(data, 1999) + ".compressed");

		// The "special*" filter would also match the ".compressed" archive, so this equality also
		// requires that the archive be gone after Decompress. The JSON and picture files are not
		// matched by the filter, so they are not checked.
		Assert.Equal(files.Take(3).OrderBy(f => f), Directory.GetFiles(Path.Combine(data, "SpecialLevels"), "special*").Select(Path.GetFileName).OrderBy(f => f));
		foreach (string file in files.Take(3)) Assert.Equal("content of " + file, File.ReadAllText(Path.Combine(data, "SpecialLevels", file)));
	}
}
