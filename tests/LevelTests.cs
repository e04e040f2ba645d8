/*
 * Each test buys a sample special level in the portal and plays it in the scene special, then runs
 * set numbers of frames and checks the penguin, HUD, pickups and restore lists. The timings are
 * tied to the object positions named on Run and Walker, so moving an object in a sample level
 * breaks the frame counts. RestoreManager.Ptr, VisibilityManager.Ptr, Player.shared and static
 * fields such as Key.SessionCollected hold the shared state that the tests read and reset.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Playing the sample special levels in the scene special: the jobs and the rules they rest on.</summary>
public class LevelTests
{
	/// <summary>Level 1000 runs from x 2 over ice creams, power-ups, key and souvenir to its checkpoint (x 16), a wall (x 20), the speed power-up, the gate and the goal;
	/// level 1001 has a checkpoint (x 5), an ice cream, spikes (x 10), a walrus and a cannon.</summary>
	private const int Run = 1000, Walker = 1001;

	/// <summary>Buys the sample level in the portal with ice creams and plays it: the portal downloads it and loads the scene special.</summary>
	internal static void Play(int id)
	{
		TestGame.StartServer();
		TestGame.Start("PortalMenu");
		Engine.Frame(3);
		// The portal labels level id as "Special " + (id - 999): 1000 gives "Special 1" and 1001
		// gives "Special 2"; Single fails unless exactly one item matches.
		PortalMenuItem item = Object.FindObjectsOfType<PortalMenuItem>().Single(i => i.idLabel.text == "Special " + (id - 999));
		Tap(item.buyButton);
		Tap(item.playButton);
		// The download can take a few frames; up to ten are waited for before the scene must be
		// special.
		for (int i = 0; i < 10 && Engine.CurrentScene != "special"; i++) Engine.Frame();
		Assert.Equal("special", Engine.CurrentScene);
		Engine.Frame(3);
	}

	private static void Tap(GameObject button)
	{
		// Taps land at the screen position of the button collider's centre, so the button is hit
		// wherever the camera sits.
		Vector3 p = Camera.main.WorldToScreenPoint(button.GetComponent<Collider2D>().bounds.center);
		Engine.Tap(p.x, p.y);
	}

	/// <summary>Holds a finger on the screen for some frames: a high jump.</summary>
	private static void HoldJump(int frames)
	{
		Engine.Touch(new Vector2(640, 360));
		Engine.Frame(frames);
		Engine.Release();
	}

	/// <summary>
	/// HUD counter of the session's ice creams, read as text.
	/// </summary>
	private static string Label() { return GameObject.Find("HUDCamera/LeftAnchor/Icecreams").GetComponent<TMPro.TextMeshPro>().text; }

	private static bool Shown(string indicator) { return GameObject.Find("HUDCamera/RightAnchor/PowerupAnchor/" + indicator) != null; }

	[Fact]
	public void TheLevelIsBuiltFromItsFileWithItsObjectsCollisionDataStarsAndTheme()
	{
		Play(Run);
		RestoreManager restore = RestoreManager.Ptr;
		// Level 1000 places seven collectables.
		Assert.Equal(7, restore.collectables.Count);
		Assert.Equal(new[] { "SignRight(Clone)", "Checkpoint(Clone)", "Gate(Clone)", "GoalRight(Clone)" }, restore.staticObjects.ConvertAll(o => o.name));
		LevelCollisionData level = VisibilityManager.Ptr.level;
		Assert.True(level.enabled);
		// The wall at x 20 is solid in row 2 (1) and open above it in row 3 (0).
		Assert.Equal(1, level.GetData(20, 2));
		Assert.Equal(0, level.GetData(20, 3));
		Assert.Equal(6, StarValues.star3);
		Assert.Equal(1, LevelManager.currentTheme);
		Assert.Equal("theme1Music", SoundManager.Ptr().musicSource.clip.name);
		Assert.True(SoundManager.Ptr().musicSource.isPlaying);
		Assert.NotNull(GameObject.Find("Theme1BG(Clone)"));
		Assert.NotNull(GameObject.Find("SpecialLevelImporter/Snow"));
		// Ground mesh built from the level's ground file: 16 vertices.
		Assert.Equal(16, GameObject.Find("Ground").GetComponent<MeshFilter>().mesh.vertices.Length);

		Play(Walker);
		// The first two enemies are the walrus and the cannon; there are seven enemies in all.
		Assert.Equal(new[] { "Walrus(Clone)", "Cannon(Clone)" }, RestoreManager.Ptr.enemies.GetRange(0, 2).ConvertAll(e => e.name));
		Assert.Equal(7, RestoreManager.Ptr.enemies.Count);
		// The spikes at x 10 count as a hazard for a small box standing on them.
		Assert.True(VisibilityManager.Ptr.level.CheckHazards(new Vector2(10.5f, 1.2f), new Rect(10.3f, 1f, 0.3f, 0.6f)));
		Assert.Equal("theme2Music", SoundManager.Ptr().musicSource.clip.name);
	}

	[Fact]
	public void WStartsTheRunTapsJumpDoubleJumpAndWallJumpAndTheCameraFollowsWithParallax()
	{
		Play(Run);
		Player player = Player.shared;
		Transform cam = Camera.main.transform, bg = GameObject.Find("Theme1BG(Clone)/BG1").transform, clouds = GameObject.Find("Theme1BG(Clone)/C1").transform;
		Vector3 cam0 = cam.position, bg0 = bg.position, clouds0 = clouds.position;
		Engine.Frame(30);
		// The run does not begin by itself: thirty frames later the penguin is still idle.
		Assert.Equal(PlayerState.IDLE, player.GetState());

		Engine.PressKey(KeyCode.W);
		Engine.Frame(196);
		Assert.Equal(PlayerState.GROUNDED, player.GetState());
		Assert.InRange(player.transform.position.x, 13f, 14f);
		float moved = cam.position.x - cam0.x;
		Assert.True(moved > 6f);
		// The background layer moves 0.8 and the clouds 0.45 of the camera's move, to one decimal
		// place: a camera shift of 10 moves them 8 and 4.5.
		Assert.Equal(moved * 0.8f, bg.position.x - bg0.x, 1);
		Assert.Equal(moved * 0.45f, clouds.position.x - clouds0.x, 1);

		Engine.Tap(640, 360);
		// A tap on the ground jumps at once, with no frame stepped.
		Assert.Equal(PlayerState.JUMPING, player.GetState());
		Engine.Frame(8);
		Engine.Tap(640, 360);
		// The second tap in the air uses the double jump already picked up by this point.
		Assert.Equal("doubleJumpAnim", player.penguinAnimator.currentState);
		Assert.True(player.transform.position.y > 2f);

		Engine.Frame(66);
		Engine.Tap(640, 360);
		Engine.Frame(20);
		// A jump into the wall at x 20 turns into a wall slide, and the jump off it pushes the
		// penguin back to lower x.
		Assert.Equal(PlayerState.WALL_SLIDE, player.GetState());
		float x = player.transform.position.x;
		Engine.Tap(640, 360);
		Assert.Equal(PlayerState.JUMPING, player.GetState());
		Assert.True(player.transform.position.x < x);
	}

	[Fact]
	public void IcecreamsKeyPowerupsAndSouvenirAreCollectedTheCheckpointSavesAndTheGateRemovesPowerups()
	{
		Play(Run);
		Engine.Tap(640, 360);
		Engine.Frame(60);
		Assert.Equal("1", Label());
		Engine.Frame(110);
		// By frame 170 six ice creams, the double-jump power-up and the key have been picked up.
		Assert.Equal("6", Label());
		Assert.True(Shown("doublejump"));
		Assert.True(Player.DoubleJump);
		Assert.True(Key.SessionCollected);

		Engine.Frame(60);
		Assert.True(AchievementManager.Ptr().GetAchievement("SOUVENIER_140").IsCompleted());
		// Passing the checkpoint at x 16 moves the restore point there and secures the key.
		Assert.Equal(new Vector3(16, 1, 0), RestoreManager.Ptr.GetRestorePosition());
		Assert.True(GameObject.Find("Checkpoint(Clone)").GetComponent<Checkpoint>().IsActive());
		Assert.True(Key.Secured);

		Engine.Frame(39);
		HoldJump(30);
		Engine.Frame(60);
		// The speed power-up adds 1 until the gate takes it away, along with the double jump.
		Assert.Equal(1, Player.SpeedAdd);
		Assert.True(Shown("speed"));
		Engine.Frame(60);
		Assert.Equal(0, Player.SpeedAdd);
		Assert.False(Player.DoubleJump);
		Assert.NotNull(GameObject.Find("PowerupRemove(Clone)"));
		Engine.Frame(40);
		Assert.False(Shown("speed") || Shown("doublejump"));
		Engine.Frame(60);
		// After the gate the penguin jumps towards the goal.
		Assert.Equal(PlayerState.JUMPTOGOAL, Player.shared.GetState());
	}

	[Fact]
	public void TheWalkerPatrolsAndTurnsTheCannonFiresAndAStompKillsTheWalker()
	{
		Play(Walker);
		Transform walker = GameObject.Find("Walrus(Clone)").transform;
		Engine.Tap(640, 360);
		Engine.Frame(130);
		// The walrus patrols to the left, below x 14.5, while the cannon has fired.
		Assert.True(walker.position.x < 14.5f);
		Assert.NotNull(GameObject.Find("CannonBullet(Clone)"));
		HoldJump(20);
		Engine.Frame(30);
		// A held jump lands on the walrus from above: it is deactivated and the enemy achievement
		// counts 1.
		Assert.False(walker.gameObject.activeSelf);
		Assert.Equal(1f, AchievementManager.Ptr().GetAchievement("DESTROY_10_ENEMIES").GetValue());
		Assert.NotEqual(PlayerState.DEAD, Player.shared.GetState());

		Play(Walker);
		Walrus walrus = GameObject.Find("Walrus(Clone)").GetComponent<Walrus>();
		Engine.Tap(640, 360);
		Engine.Frame(200);
		// The second run leaves the walrus to patrol: it turns from -1 to 1 and stays between 11.7
		// and 12.5.
		Assert.Equal(-1, walrus.mDirection);
		Engine.Frame(100);
		Assert.Equal(1, walrus.mDirection);
		Assert.InRange(walrus.transform.position.x, 11.7f, 12.5f);
	}

	[Fact]
	public void ALostLifePlaysTheLifePenguinAndRespawnsAtTheCheckpointWithThePickupsSinceRestored()
	{
		Play(Walker);
		Engine.Tap(640, 360);
		Engine.Frame(100);
		Assert.Equal("1", Label());
		Engine.Frame(40);
		// At 140 frames the penguin has died on the spikes at x 10.
		Assert.Equal(PlayerState.DEAD, Player.shared.GetState());
		GameObject penguin = GameObject.Find("HUDCamera/LifePenguin(Clone)");
		Assert.Equal("3", penguin.GetComponent<LifePenguin>().lifeCount.text);
		Engine.RunSeconds(3f);
		// The life penguin counts down from 3 to 2 during the death.
		Assert.Equal("2", penguin.GetComponent<LifePenguin>().lifeCount.text);
		Engine.RunSeconds(1f);

		Assert.Null(GameObject.Find("HUDCamera/LifePenguin(Clone)"));
		Assert.Equal(PlayerState.IDLE, Player.shared.GetState());
		Assert.Equal(new Vector3(5, 1, 0), Player.shared.transform.position);
		// The ice cream taken after the checkpoint is put back, so the count falls to 0 and that
		// single collectable is listed again.
		Assert.Equal("0", Label());
		Assert.Single(RestoreManager.Ptr.collectables);
		// Enemies go back to their placed positions; the walrus is back at x 16.
		Assert.Equal(16f, GameObject.Find("Walrus(Clone)").transform.position.x);
	}

	[Fact]
	public void TouchingTheWalkerFromTheSideKillsThePenguinNotTheWalker()
	{
		Play(Walker);
		Engine.Tap(640, 360);
		Engine.Frame(125);
		HoldJump(20);
		Engine.Frame(40);
		// Meeting the walrus from the side kills the penguin, and the walrus stays active with no
		// enemy counted.
		Assert.Equal(PlayerState.DEAD, Player.shared.GetState());
		Assert.True(GameObject.Find("Walrus(Clone)").activeSelf);
		Assert.Equal(0f, AchievementManager.Ptr().GetAchievement("DESTROY_10_ENEMIES").GetValue());
	}

	[Fact]
	public void ADeathRestoresOnlyThePickupsSinceTheCheckpointAndThePowerupsHeldThere()
	{
		Play(Run);
		Engine.Tap(640, 360);
		Engine.Frame(269);
		HoldJump(30);
		Engine.Frame(60);
		Assert.Equal(1, Player.SpeedAdd);
		Player.shared.Die();
		// 4.5 seconds covers the life penguin and the respawn.
		Engine.RunSeconds(4.5f);

		Assert.Equal(new Vector3(16, 1, 0), Player.shared.transform.position);
		// What was held at the checkpoint stays: six ice creams, the double jump and the key; the
		// speed power-up taken after it is lost.
		Assert.Equal(6, Icecream.SessionIcecreams);
		Assert.Equal("6", Label());
		Assert.True(Player.DoubleJump && Shown("doublejump"));
		Assert.Equal(0, Player.SpeedAdd);
		Assert.False(Shown("speed"));
		Assert.True(Key.SessionCollected);
		Assert.Equal(new[] { "Speed(Clone)" }, RestoreManager.Ptr.collectables.ConvertAll(c => c.name));
		// Only the speed pickup, at x 24, is restored to the level.
		Assert.Equal(24f, RestoreManager.Ptr.collectables[0].transform.position.x);
	}

	[Fact]
	public void PickupsPlacedUnderAMovedParentBobWhereTheyWerePlacedAndASawSetToGoLeftGoesLeft()
	{
		Play(Walker);
		Transform parent = new GameObject("Placed").transform;
		parent.position = new Vector3(3, 2, 0);
		// Key, double jump and souvenir prefabs are each placed at local (1,1) under a parent at
		// (3,2), which puts them at world (4,3).
		GameObject[] pickups = { RestoreManager.Ptr.keyPrefab, RestoreManager.Ptr.doublejumpPrefab, Resources.Load<GameObject>("Prefabs/Souveniers/Souvenier140") };
		foreach (GameObject prefab in pickups)
		{
			GameObject pickup = Object.Instantiate(prefab);
			pickup.transform.parent = parent;
			pickup.transform.localPosition = new Vector3(1, 1, 0);
			Engine.Frame(10);
			Assert.Equal(4f, pickup.transform.position.x);
			// Bobbing may move y by up to 0.2 around 3, but x stays fixed at 4.
			Assert.InRange(pickup.transform.position.y, 2.8f, 3.2f);
		}

		GameObject sawPrefab = Resources.Load<GameObject>("Prefabs/Enemies/Saw");
		// The direction and level are set on the prefab asset before Instantiate so the clone
		// copies them; the direction is set back to 1 afterwards so later saws keep it.
		sawPrefab.GetComponent<Saw>().mDirection = -1;
		sawPrefab.GetComponent<Saw>().level = VisibilityManager.Ptr.level;
		Transform saw = Object.Instantiate(sawPrefab, new Vector3(8, 1, 0), Quaternion.identity).transform;
		sawPrefab.GetComponent<Saw>().mDirection = 1;
		Engine.Frame(30);
		Assert.True(saw.position.x < 8f);
	}

	[Fact]
	public void PickupsBetweenCheckpointsDoNotFillUpTheRestoreLists()
	{
		Play(Run);
		for (int i = 0; i < 60; i++) RestoreManager.Ptr.AddObject(new GameObject(), RestoreType.ICECREAM1, Vector3.zero);
		// Calling OnCheckpoint directly, with a null second argument, acts as passing a
		// checkpoint.
		Checkpoint.OnCheckpoint(Player.shared, null);
		for (int i = 0; i < 60; i++) RestoreManager.Ptr.AddObject(new GameObject(), RestoreType.ICECREAM1, Vector3.zero);
		RestoreManager.Ptr.RestoreToLastCheckpoint();
		// The 60 added before the checkpoint drop out, leaving the 7 level pickups plus the 60
		// added after it.
		Assert.Equal(7 + 60, RestoreManager.Ptr.collectables.Count);
	}

	[Fact]
	public void AKeySecuredInOneLevelDoesNotKeepAKeyLostInTheNext()
	{
		Play(Run);
		Engine.Tap(640, 360);
		Engine.Frame(240);
		// After 240 frames the key is secured at the checkpoint.
		Assert.True(Key.Secured);

		// Reloading special restarts the same level, and the key is collected again at frame 170,
		// before the checkpoint.
		Engine.LoadScene("special");
		Engine.Frame(3);
		Engine.Tap(640, 360);
		Engine.Frame(170);
		Assert.True(Key.SessionCollected);
		Player.shared.Die();
		// A death must clear the key collected in this run even though a key was secured in the
		// previous level.
		Assert.False(Key.SessionCollected);
	}
}
