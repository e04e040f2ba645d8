using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>The in-level power-up shop, the tutorial overlay and the boss chase, each placed in the scene special by its test scene (tests/Scenes).</summary>
public class LevelExtrasTests
{
	/// <summary>Puts a sample level where the portal downloads it, names it as the portal does, and loads the test scene.</summary>
	private static void Play(string scene, int id)
	{
		TestGame.StartServer();
		string dir = Path.Combine(TestGame.Start(), "SpecialLevels");
		Directory.CreateDirectory(dir);
		foreach (string file in Directory.GetFiles(Path.Combine(TestGame.Here, "../../../../stubs/Backend/SampleLevels", id.ToString())))
			File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
		LevelManager.currentLevel = id;
		CloudPlayerPrefs.Ptr().SetString("special_levelname", "special" + id);
		Engine.LoadScene(scene);
		Engine.Frame(3);
	}

	private static bool Shown(string path) { return GameObject.Find(path) != null; }

	/// <summary>A part of the shop popup, which sits under the main camera once open.</summary>
	private static GameObject Shop(string path) { return GameObject.Find("Main Camera/ItemShop/" + path); }

	[Fact]
	public void ThePowerupShopSellsItemsForIcecreamsShowsTheirInfoAndClosingStartsTheRun()
	{
		Play("itemShop", 1000);
		Assert.False(Shown("HUDCamera/LeftAnchor") || Shown("HUDCamera/RightAnchor"));
		Assert.Equal("50", Shop("Godmode/Price").GetComponent<TMPro.TextMeshPro>().text);

		Assert.True(Engine.TapObject("BuyGodmode"));
		Assert.True(Engine.TapObject("BuyDoubleJump"));
		Assert.True(Engine.TapObject("BuyXray"));
		Assert.Equal(350, Icecreams());
		Assert.True(Player.Invincibility && Player.DoubleJump);
		Assert.True(Shop("Godmode/Purchased") && Shop("Xray/Purchased"));
		Assert.False(Shown("BuyGodmode"));
		Assert.Equal(new[] { 0.4f, 0.4f, 0.4f, 0.4f }, System.Array.ConvertAll(GameObject.Find("foreground").GetComponent<MeshFilter>().mesh.colors, c => c.a));

		Assert.True(Engine.TapObject("InfoDoubleJump"));
		Assert.Equal("Double jump: jump again in the air", Shop("Info/InfoText").GetComponent<TMPro.TextMeshPro>().text);
		Assert.False(Shown("Godmode"));
		Assert.True(Engine.TapObject("InfoBack"));
		Assert.True(Shown("Godmode") && !Shown("Info"));

		Engine.Frame(30);
		Assert.Equal(PlayerState.IDLE, Player.shared.GetState());
		Assert.True(Engine.TapObject("CloseShop"));
		Engine.Frame(30);
		Assert.False(Shown("ItemShop"));
		Assert.True(Shown("HUDCamera/RightAnchor/PowerupAnchor/godmode") && Shown("HUDCamera/RightAnchor/PowerupAnchor/doublejump") && Shown("HUDCamera/RightAnchor/PowerupAnchor/xray"));
		Assert.Equal(PlayerState.GROUNDED, Player.shared.GetState());
		Assert.True(Player.shared.transform.position.x > 2.5f);
	}

	[Fact]
	public void AnItemWhoseFlagIsOffInTheLevelIsGreyedOutAndNotOffered()
	{
		Play("itemShop", 1001);
		Assert.True(Shop("Xray/NotAvailable"));
		Assert.False(Engine.TapObject("BuyXray") || Engine.TapObject("InfoXray"));
		Assert.Equal(0.5f, Shop("Xray").GetComponent<tk2dSlicedSprite>().color.a);
		Assert.True(Engine.TapObject("BuyGodmode"));
		Assert.Equal(450, Icecreams());
	}

	[Fact]
	public void WithoutEnoughIcecreamsAPurchaseIsRefusedAndTheIcecreamShopOpens()
	{
		Play("itemShop", 1000);
		CloudPlayerPrefs.Ptr().SetInt("icecreams", 49);
		Assert.True(Engine.TapObject("BuyGodmode"));
		Assert.Equal(49, Icecreams());
		Assert.False(Player.Invincibility);
		Assert.True(Shown("BuyGodmode"));
		Assert.True(Shown("ShopPopup(Clone)"));
	}

	[Fact]
	public void TheTutorialLoopsItsDemoHoldsTheRunAndItsCloseButtonStartsTheRun()
	{
		Play("tutorial", 1000);
		Animator penguin = GameObject.Find("Tutorial").GetComponentInChildren<Animator>();
		var states = new System.Collections.Generic.List<string> { penguin.currentState };
		for (int i = 0; i < 150; i++)
		{
			Engine.Frame();
			if (penguin.currentState != states[states.Count - 1]) states.Add(penguin.currentState);
		}
		Assert.Equal(new[] { "hopAnim", "jumpAnim", "fallAnim", "hopAnim", "jumpAnim" }, states);
		Assert.False(Shown("CloseTutorial") || Shown("HUDCamera/LeftAnchor"));

		Engine.Tap(640, 360);
		Engine.Frame(30);
		Assert.Equal(PlayerState.IDLE, Player.shared.GetState());
		Assert.True(Engine.TapObject("CloseTutorial"));
		Assert.True(Shown("HUDCamera/LeftAnchor") && Shown("HUDCamera/RightAnchor"));
		Engine.Frame(30);
		Assert.False(Shown("Tutorial"));
		Assert.NotEqual(PlayerState.IDLE, Player.shared.GetState());
	}

	[Fact]
	public void EscapeClosesTheTutorialBeforeItsCloseButtonShows()
	{
		Play("tutorial", 1000);
		Engine.PressKey(KeyCode.Escape);
		// The HUD's pause menu hears the same Escape: the run starts once it is closed.
		Assert.True(DeltaTime.IsPaused() && Shown("HUDCamera/LeftAnchor"));
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame(30);
		Assert.False(Shown("Tutorial"));
		Assert.NotEqual(PlayerState.IDLE, Player.shared.GetState());
	}

	/// <summary>tests/Scenes/boss.json: the boss waits off at x 36; the penguin passing x 3 brings it in behind at x 1; a jump trigger at x 6,
	/// a gate trigger at x 9 that walls the gate at x 6, the banana pickup at x 11. The penguin runs on to the wall at x 20 and bounces there.</summary>
	[Fact]
	public void TheBossChasesThePenguinJumpsWallsTheGateSlipsOnTheDroppedBananaAndCrashes()
	{
		Play("boss", 1000);
		Boss boss = Boss.shared;
		LevelCollisionData level = VisibilityManager.Ptr.level;
		Engine.Tap(640, 360);
		Engine.Frame(30);
		Assert.Equal(BossStatus.RUN, boss.GetStatus());
		Assert.InRange(boss.transform.position.x, 1f, Player.shared.transform.position.x - 1f);

		Engine.Frame(100);
		Assert.Equal(BossStatus.JUMP, boss.GetStatus());
		Assert.True(boss.transform.position.y > 2f);
		Engine.Frame(100);
		Assert.Equal(new byte[] { 2, 2, 2, 2 }, new[] { level.GetData(6, 1), level.GetData(6, 2), level.GetData(6, 3), level.GetData(6, 4) });
		Assert.Equal(new Vector3(11, 1, 0), GameObject.Find("Banana(Clone)").transform.position);

		Engine.Frame(100);
		Assert.True(TestGame.Printed("Boss started slipping"));
		Assert.Equal("crash", boss.bossAnimator.currentState);
		Assert.Equal(1f, GameObject.Find("BossGate").transform.position.y);
		Assert.Null(GameObject.Find("Banana(Clone)"));
		Assert.NotEqual(PlayerState.DEAD, Player.shared.GetState());
	}

	[Fact]
	public void ASpeedChangeKeepsTheBossRunningTheWayItFaces()
	{
		Play("boss", 1000);
		Engine.Tap(640, 360);
		Engine.Frame(30);
		Boss boss = Boss.shared;
		boss.SetDirection(-1);
		boss.SetSpeed(3f);
		float x = boss.transform.position.x;
		Engine.Frame(20);
		Assert.True(boss.transform.position.x < x - 0.5f);
	}

	/// <summary>tests/Scenes/bossTouch.json: the penguin passing x 3 brings the boss in ahead at x 6, which walls the gate at x 1 behind the penguin.</summary>
	[Fact]
	public void TouchingTheBossKillsThePenguinAndTheRestartPutsTheBossAndTheGateBack()
	{
		Play("bossTouch", 1000);
		LevelCollisionData level = VisibilityManager.Ptr.level;
		Engine.Tap(640, 360);
		Engine.Frame(40);
		Assert.Equal(2, level.GetData(1, 4));
		Engine.Frame(120);
		Assert.Equal(PlayerState.DEAD, Player.shared.GetState());
		Assert.Equal(BossStatus.RUN, Boss.shared.GetStatus());

		Engine.RunSeconds(4f);
		Assert.Equal(PlayerState.IDLE, Player.shared.GetState());
		Assert.Equal(new Vector3(36, 1, 0), Boss.shared.transform.position);
		Assert.Equal(BossStatus.IDLE, Boss.shared.GetStatus());
		Assert.Equal(0, level.GetData(1, 4));
		Assert.Equal(5f, GameObject.Find("BossGate").transform.position.y);
	}
}
