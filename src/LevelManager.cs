/*
 * Keeps per-level progress in CloudPlayerPrefs under keys made of a prefix and a level ID. Regular
 * levels are 1 to levelCount, and bonus levels are 100, 200 and so on up to bonusLevelCount times
 * 100. The locked, purchased, rating, key and animation prefixes each hold one value per ID. The
 * getters read these with defaults, so an unset level counts as locked, unpurchased, unrated and
 * keyless. SaveLevelData runs after a level is finished and records key, rating and unlocks for
 * currentLevel, while the totals methods walk both ID ranges.
 */
using System.Collections.Generic;

public class LevelManager
{
	private static LevelManager ptr;
	private LevelManager()
	{
		
	}
	
	public static int bonusLevelCount = 6;
	public static int levelCount = 56;
	public static int currentLevel = 1;
	public static int currentTheme = 1;
	
	public static LevelManager Ptr()
	{
		if(ptr == null)
		{
			ptr = new LevelManager();
		}
		return ptr;
	}
	
	public static void UnlockStartLevels()
	{
		// The range holds only i = 1, so just the first level is unlocked and marked purchased.
		for(int i = 1; i < 2; ++i)
		{
			UnlockLevel(i);
			SetLevelPurchased(i);
		}
	}
	
	public static void PurchaseAllLevels()
	{
		List<int> levelIDs = new List<int>();
		
		for(int i = 1; i <= LevelManager.levelCount; ++i)
		{
			levelIDs.Add(i);
		}
		for(int i = 1; i <= LevelManager.bonusLevelCount; ++i)
		{
			levelIDs.Add(i*100);
		}
		
		foreach(int i in levelIDs)
		{
			CloudPlayerPrefs.Ptr().SetInt("purchased"+i.ToString(), 1);
			CloudPlayerPrefs.Ptr().SetInt("PURCHASE_LEVEL"+i.ToString(), 1);
		}
        CloudPlayerPrefs.Ptr().SetInt("locked50", 0);
	}
	
	public static bool IsFullGame()
	{
		return CloudPlayerPrefs.Ptr().GetInt("UNLOCK_ALL", 0) > 0;
	}
	
	public static void UnlockEverything(int maxLevel = 0)
	{
		// Zero means no limit, and the clamp keeps the loop within real levels: 80 becomes 56, and
		// a negative value becomes 0 so only the bonus levels are unlocked.
		if(maxLevel == 0)
			maxLevel = levelCount;
		maxLevel = UnityEngine.Mathf.Clamp(maxLevel, 0, levelCount);
		
		for(int i = 1; i <= maxLevel; ++i)
		{
			CloudPlayerPrefs.Ptr().SetInt("locked"+i.ToString(), 0);
		}
		for(int i = 1; i <= bonusLevelCount; ++i)
		{
			CloudPlayerPrefs.Ptr().SetInt("locked"+(i*100).ToString(), 0);
		}
	}
	
	public static void SaveLevelData()
	{
		string levelString = currentLevel.ToString();
		if(Key.SessionCollected)
		{
			// Only the first key found in a level raises keysUsable and flags the reveal
			// animation; on a replay with the key already stored, the key is just written again.
			if(CloudPlayerPrefs.Ptr().GetInt("key"+levelString, 0) == 0)
			{
				CloudPlayerPrefs.Ptr().SetInt("animation"+levelString, 1);
				int keysUsable = CloudPlayerPrefs.Ptr().GetInt("keysUsable", 0);
				++keysUsable;
				CloudPlayerPrefs.Ptr().SetInt("keysUsable", keysUsable);
			}
			SetKeyForLevel(currentLevel);
		}
		// The default of -1 rather than 0 lets a first finish rated 0 still be stored; after that,
		// only a higher rating replaces the stored one.
		int rating = CloudPlayerPrefs.Ptr().GetInt("rating"+levelString, -1);
		if(StarValues.GetRating() > rating)
		{
			SetRating(currentLevel, StarValues.GetRating());
		}
		if(currentLevel < 40)
		{
			// This locked check must run before UnlockLevel below, otherwise the next level would
			// always read as unlocked and never get its animation flag.
			if(IsLevelLocked(currentLevel+1) && !IsLevelPurchased(currentLevel+1))
				CloudPlayerPrefs.Ptr().SetInt("animation"+(currentLevel+1).ToString(), 1);
			UnlockLevel(currentLevel+1);
		}
		UnlockLevel(currentLevel);
		SetLevelPurchased(currentLevel);
		
		GA.API.Design.NewEvent("PlayerProgress:LevelCompleted:Level"+currentLevel);
		GA.API.Design.NewEvent("Icecreams:Gain:Level"+currentLevel, Icecream.SessionIcecreams);
		if(Key.SessionCollected)
		{
			GA.API.Design.NewEvent("PlayerProgress:KeyCollected:Level"+currentLevel);
		}
	}
	
	public static void SetRating(int level, int rating)
	{
		CloudPlayerPrefs.Ptr().SetInt("rating"+level.ToString(), rating);
	}
	
	public static void SetKeyForLevel(int level)
	{
		CloudPlayerPrefs.Ptr().SetInt("key"+level.ToString(), 1);
	}
	
	public static void UnlockLevel(int level)
	{
		CloudPlayerPrefs.Ptr().SetInt("locked"+level.ToString(), 0);
	}
	
	public static int GetStarCount()
	{
		int total = 0;
		for(int i = 1; i <= levelCount; ++i)
		{
			total += GetLevelRating(i);
		}
		for(int i = 1; i <= bonusLevelCount; ++i)
		{
			total += GetLevelRating(i*100);
		}
		return total;
	}
	
	public static int GetMaxStarCount()
	{
		// Three stars per level: 56*3 + 6*3 = 186 with the default counts.
		return levelCount*3 + bonusLevelCount*3;
	}
	
	public static int GetKeyCount()
	{
		int total = 0;
		for(int i = 1; i <= levelCount; ++i)
		{
			if(IsKeyCollected(i))
				++total;
		}
		for(int i = 1; i <= bonusLevelCount; ++i)
		{
			if(IsKeyCollected(i*100))
				++total;
		}
		return total;
	}
	
	public static int GetUsedKeyCount()
	{
		int total = 0;
		// One cost per bonus level, so bonusLevelCount must not exceed these six entries; with
		// bonus levels 100 and 200 unlocked the total is 3 + 5 = 8.
		int[] bonusCost = new int[]{3, 5, 8, 10, 12, 14};
		for(int i = 1; i <= bonusLevelCount; ++i)
		{
			if(!IsLevelLocked(i*100))
				total += bonusCost[i-1];
		}
		return total;
	}
	
	public static void ConvertUnlockedLevelsToPurchased()
	{
		for(int i = 1; i <= levelCount; ++i)
		{
			if(!IsLevelLocked(i))
				SetLevelPurchased(i);
		}
	}
	
	public static bool GetLevelAnimation(int levelNumber)
	{
		return CloudPlayerPrefs.Ptr().GetInt("animation"+levelNumber.ToString(), 0) == 1;
	}
	
	public static void ClearLevelAnimation(int levelNumber)
	{
		CloudPlayerPrefs.Ptr().SetInt("animation"+levelNumber.ToString(), 0);
	}
	
	public static bool IsLevelLocked(int levelNumber)
	{
		// An unset key reads as 1, so levels start locked until UnlockLevel writes 0.
		return CloudPlayerPrefs.Ptr().GetInt("locked"+levelNumber.ToString(), 1) == 1;
	}
	
	public static bool IsLevelPurchased(int levelNumber)
	{
		return CloudPlayerPrefs.Ptr().GetInt("purchased"+levelNumber.ToString(), 0) == 1;
	}
	
	public static void SetLevelPurchased(int levelNumber)
	{
		CloudPlayerPrefs.Ptr().SetInt("latestLevelPurchase", levelNumber);
		CloudPlayerPrefs.Ptr().SetInt("purchased"+levelNumber.ToString(), 1);
    }
	
	public static int GetLevelRating(int levelNumber)
	{
		return CloudPlayerPrefs.Ptr().GetInt("rating"+levelNumber.ToString(), 0);
	}
	
	public static bool IsKeyCollected(int levelNumber)
	{
		return CloudPlayerPrefs.Ptr().GetInt("key"+levelNumber.ToString(), 0) == 1;
	}
}
