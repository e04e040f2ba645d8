using UnityEngine;
using Xunit;

/// <summary>Earning achievements, the achievement list and the trophy room: jobs J20-J22.</summary>
public class AchievementTests
{
	[Fact]
	public void J22_TrophyRoomDragsShowsCompletedSouvenirsAndPointsAndGoesBack()
	{
		TestGame.StartServer();
		TestGame.Start();
		MyAchievement souvenir = AchievementManager.Ptr().GetAchievement("SOUVENIER_143");
		souvenir.Complete(false);
		Engine.LoadScene("trophy_room");
		Engine.Frame(2);

		Assert.NotNull(GameObject.Find("Souvenier143"));
		Assert.Null(GameObject.Find("Souvenier140"));
		Assert.StartsWith(souvenir.points + "/", GameObject.Find("Points").GetComponent<TMPro.TextMeshPro>().text);

		Engine.Drag(900, 360, 300, 360);
		Engine.RunSeconds(1f);
		Assert.True(Camera.main.transform.position.x > 3f);

		Assert.True(Engine.TapObject("Back"));
		Engine.RunSeconds(0.5f);
		Assert.True(TestGame.Printed("Scene 'WorldMap' couldn't be loaded"));
	}

	[Fact]
	public void AllKeysIsNotCompleteWhileLevel56sKeyIsMissing()
	{
		TestGame.Start("trophy_room");
		for (int i = 1; i < LevelManager.levelCount; i++) CloudPlayerPrefs.Ptr().SetInt("key" + i, 1);
		for (int i = 1; i <= LevelManager.bonusLevelCount; i++) CloudPlayerPrefs.Ptr().SetInt("key" + i * 100, 1);
		MyAchievement allKeys = AchievementManager.Ptr().GetAchievement("ALL_KEYS");

		AchievementManager.Ptr().CheckAchievement("ALL_KEYS");
		Assert.False(allKeys.IsCompleted());

		CloudPlayerPrefs.Ptr().SetInt("key" + LevelManager.levelCount, 1);
		AchievementManager.Ptr().CheckAchievement("ALL_KEYS");
		Assert.True(allKeys.IsCompleted());
	}
}
