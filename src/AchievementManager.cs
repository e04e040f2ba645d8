/*
 * Keeps one persistent manager that loads achievement definitions from an XML resource, decides
 * when an achievement's condition is met, and shows completion banners one at a time. Completed
 * achievements reach QueueBanner; Update then pops one entry per timer tick, reusing a single
 * banner object and handing it to MyAchievement.ShowBanner. Ptr creates the manager from a prefab
 * on first use, and Awake registers it, creates the banner and loads the data. It can also bring
 * local completion state into line with the platform's Social achievements once per session.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;


public class AchievementManager : MonoBehaviour
{
	/// <summary>
	/// Singleton instance; set in Awake and returned by Ptr.
	/// </summary>
	private static AchievementManager mPtr = null;

	Dictionary<string, MyAchievement> m_achievements = new Dictionary<string, MyAchievement>();
	List<AchievementBanner> m_banners = new List<AchievementBanner>();
	/// <summary>
	/// Achievements waiting for their banner, shown in arrival order.
	/// </summary>
	Queue<MyAchievement> m_bannerQueue = new Queue<MyAchievement>();
	public GameObject achPrefab;
	GameObject achBanner;
	AchievementBanner bannerScript;
	public Camera cam;
	/// <summary>
	/// Paces banners: Update shows the next one only when this timer reports ready, using
	/// paused-aware time.
	/// </summary>
	Timer updateTimer = new Timer(2.5f);
	public bool showBanners = true;
	bool achievementsSynced;
	static Dictionary<string, int> og;

	private void Awake()
	{
		mPtr = this;
		// The manager and its banner both survive scene loads, so queued banners can still play
		// after a scene change.
		DontDestroyOnLoad(gameObject);
		CreateBanner();
		Load("xml/achievements");
	}

	public static AchievementManager Ptr()
	{
		if (mPtr == null) {
			// Instantiating the prefab runs its Awake, which loads the achievements before Ptr
			// returns.
			var go = (GameObject)Instantiate(Resources.Load( "Prefabs/AchievementManager", typeof(GameObject) ) );
			mPtr = go.GetComponent<AchievementManager>();
		}
		return mPtr;
	}
	
	void Update () {
		// Pausing with showBanners false keeps the queue intact; entries wait until it is set true
		// again.
		if(m_bannerQueue.Count > 0 && showBanners && updateTimer.Update(DeltaTime.GetPausedTime()))
		{
			// Recreates the banner if its object was destroyed, since bannerScript would otherwise
			// refer to a dead object.
			CreateBanner();
			// Peek before Dequeue keeps the entry queued until ShowBanner has been called.
			var ach = m_bannerQueue.Peek();
			if(cam == null)
			    ach.ShowBanner(bannerScript, Camera.main);
			else
				ach.ShowBanner(bannerScript, cam);
			m_bannerQueue.Dequeue();
		}
	}

	public void CreateBanner()
	{
		if(achBanner == null)
		{   
			achBanner = (GameObject)Instantiate(achPrefab);    
			bannerScript = achBanner.GetComponent<AchievementBanner>();
			DontDestroyOnLoad(achBanner);
			achBanner.SetActive(false);
		}
	}

	public void QueueBanner(MyAchievement a)
	{
		// SetEnd is called only when the queue was empty, so a banner queued behind others keeps
		// the pacing of the running timer.
		if(m_bannerQueue.Count == 0)
			updateTimer.SetEnd();
		m_bannerQueue.Enqueue(a);
	}

	public Dictionary<string, MyAchievement> GetAchievements()
	{
		return m_achievements;
	}

	public MyAchievement GetAchievement(string id)
	{
		if(m_achievements.ContainsKey(id))
		{
			return m_achievements[id];
		}
		else
		{
			return null;
		}
	}

	public void Load(string path)
	{
		// A missing asset logs and returns before Clear, so achievements loaded earlier stay in
		// place.
		TextAsset asset = Resources.Load(path) as TextAsset;
		if (!asset)
		{
			Debug.Log("" + path +" not found");
			return;
		}
		m_achievements.Clear();

		String text = asset.text;
		
		var xml = XMLParser.Parse(text);
		// Reads every achievement element under the first achievements node; each one lists param
		// children with name and value attributes.
		var achievements = xml.GetNodeList("achievements>0>achievement");
		foreach(XMLNode ach in achievements)
		{
			var achievement = new MyAchievement();
			var nodes = ach.GetNodeList("param");
			
			foreach(XMLNode node in nodes)
			{
				string name = node.GetValue("@name");
				string val = (string)node["@value"];

				// Unknown param names are skipped. Int32.Parse and float.Parse throw on malformed
				// numbers, and float.Parse follows the current culture's decimal separator.
				if(name=="id")
				{	
					achievement.id = val;
				}
				else if(name=="hidden")
				{	
					achievement.hidden = val.ToLower()=="true";
				}
				else if(name=="sprite")
				{	
					achievement.sprite = val;
				}
				else if(name=="points")
				{	
					achievement.points = Int32.Parse(val);
				}
				else if(name=="requiredValue")
				{	
					achievement.requiredValue = float.Parse(val);
				}
				else if(name=="googlePlayId")
				{	
					achievement.googlePlayId = val;
				}
			}

			// A later entry with the same id replaces an earlier one. An entry with no id param
			// leaves id null, and indexing the dictionary with a null key throws.
			m_achievements[achievement.id] = achievement;
			
		}

		Debug.Log("Achievements loaded");
    }

	/// <summary>
	/// Matches a platform id against googlePlayId first, then falls back to treating it as an
	/// internal id.
	/// </summary>
	MyAchievement FindAchievement(String id)
	{
		foreach(var it in Ptr().GetAchievements())
		{
			if(it.Value.googlePlayId == id)
				return it.Value;
		}
		return Ptr().GetAchievement(id);
	}

	public void SyncNativeAchievements()
	{
		// Runs at most once per session, and only for a signed-in user.
		if(Social.localUser.authenticated && !achievementsSynced)
		{
			Social.LoadAchievements(achievements => {
				if(achievements!=null)
				{
					foreach (var a in achievements)
					{
						if(!a.completed)
						{
							MyAchievement ach = FindAchievement(a.id);
							if(ach!=null && ach.IsCompleted())
							{
								ach.Complete(false);
							}
						}
					}
					// Set only when the platform returned a list, so a null result lets a later
					// call try again.
					achievementsSynced = true;
				}
			});
		}
	}

	public void CheckAchievement(String id)
	{
		// Unknown ids and achievements already completed return at once, so calling this
		// repeatedly is cheap.
		if(!m_achievements.ContainsKey(id))
			return;
		
		MyAchievement ach = m_achievements[id];
		if(ach == null || ach.IsCompleted())
			return;

		int count = LevelManager.levelCount;
		int bonusCount = LevelManager.bonusLevelCount;

		// Each case tests one id's condition; ids not listed here are never completed by this
		// method.
		switch (ach.id)
		{
			case "THREE_STARS1":
				// Scans levels 1 through levelCount-1 for any rating of 3.
				for(int i = 1; i < count; i++)
				{
					if(LevelManager.GetLevelRating(i) == 3)
					{
						ach.Complete();
						break;
					}
				}
				break;
			case "THREE_STARS2":
				if(LevelManager.GetStarCount() >= 50)
				{
					ach.Complete();
				}
				break;
			case "THREE_STARS3":
				if(LevelManager.GetStarCount() >= 100)
				{
					ach.Complete();
				}
				break;
			case "THREE_STARS4":
				if(LevelManager.GetStarCount() >= LevelManager.GetMaxStarCount())
				{
					ach.Complete();
				}
				break;
			case "ALL_KEYS":
				bool keysCollected = true;
				for(int i = 1; i <= count; i++)
				{
					if(!LevelManager.IsKeyCollected(i))
					{
						keysCollected = false;
						break;
					}
				}
				// Bonus levels are numbered in hundreds: with bonusCount 3 the keys checked are
				// 100, 200 and 300.
				for(int i = 1; i <= bonusCount; i++)
				{
					if(!LevelManager.IsKeyCollected(i*100))
					{
						keysCollected = false;
						break;
					}
				}
				if(keysCollected)
				{
					ach.Complete();
				}
				break;
			// Any one unlocked bonus level is enough.
			case "UNLOCK_BONUS_LEVEL":
				for(int i = 1; i <= bonusCount; i++)
				{
					if(!LevelManager.IsLevelLocked(i*100))
					{
						ach.Complete();
						break;
					}
				}
				break;
			case "UNLOCK_ALL_BONUS_LEVELS":
				var allUnlocked = true;
				for(int i = 1; i <= bonusCount; i++)
				{
					if(LevelManager.IsLevelLocked(i*100))
					{
						allUnlocked = false;
						break;
					}
				}
				if(allUnlocked)
				{
					ach.Complete();
				}
				break;
			case "BUY_COSMETIC_ITEM":
				foreach(var it in InappManager.Ptr().GetInapps())
				{
					if(it.isCosmetic && it.IsBought())
					{	
						ach.Complete();
						break;
					}
				}
				break;
			case "BUY_ALL_COSMETIC_ITEMS":
				// Starts true, so with no cosmetic items for sale the achievement completes.
				var allCosmeticsBought = true;
				foreach(var it in InappManager.Ptr().GetInapps())
				{
					if(it.isCosmetic && !it.IsBought())
					{	
						allCosmeticsBought = false;
						break;
					}
				}
				if(allCosmeticsBought)
				{
					ach.Complete();
				}
				break;
			case "ICEWORLD_COMPLETE":
				var allFinished = true;
				// Levels 1 to 5 must each have a rating of at least 1.
				for(int i = 1; i <= 5; i++)
				{
					if(LevelManager.GetLevelRating(i) < 1)
					{
						allFinished = false;
						break;
					}
				}
				if(allFinished)
				{
					ach.Complete();
				}
				break;
			case "COMPLETE_ALL_ACHIEVEMENTS":
				var allAchievementsCompleted = true;
				foreach(var it in GetAchievements())
				{
					// Skips itself so its own incomplete state cannot block it; every other loaded
					// achievement must be completed.
					if(it.Key == ach.id) continue;

					if(!it.Value.IsCompleted())
					{	
						allAchievementsCompleted = false;
						break;
					}
				}
				if(allAchievementsCompleted)
				{
					ach.Complete();
				}
				break;
		}
	}
}
