/*
 * Runs the world-map HUD: the achievement-point and star counters, the penguin portrait for the
 * equipped item, and the shop and achievement overlays. It also plays an animated count-up of ice
 * creams earned in the last session. IsOpen combines the overlay flags, the running animation and
 * the popup states; the camera controller reads it to decide whether map input runs. Start also
 * handles one-off popups: the daily bonus, a special reward and a thank-you after unlocking.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class WorldMapHUDManager : MonoBehaviour
{
	public ScreenFade fade;
	public GameObject buttonBase;
	public bool shopOpen;
	public bool achOpen;
	public GameObject shop;
	private GameObject shopPrefab;
	public GameObject achievements;
	private GameObject achPrefab;
	public GameObject starBase;
	public TextMeshPro starLabel;
	public static WorldMapHUDManager shared;
	public ParticleSystem icecreams;
	private bool animate;
	public GameObject icecreamBase;
	public TextMeshPro icecreamLabel;
	public Transform icecreamIcon;
	public tk2dSprite penguinSprite;

	public TextMeshPro achPoints;

	/// <summary>
	/// Replaced in Start by a timer sized to the session's ice creams; it drives the count-up in
	/// Update.
	/// </summary>
	private Timer icecreamTimer = new Timer(0.6f);
	private int startIcecreams;
	private int totalIcecreams;
	private float totalTime;
	private float progressStart;
	private float effectTimer;

	private float menuTime;
	public static bool GameWasUnlocked = false;

	void StartIcecreamAnimation()
	{
		animate = true;
		icecreams.Play();
	}

	void StopIcecreamAnimation()
	{
		animate = false;
		icecreams.Stop();
		icecreamLabel.GetComponent<CurrencyLabel>().enabled = true;
	}

	/// <summary>
	/// Sums points over all achievements, counting completed ones as earned. It then picks a sprite
	/// by the equipped item's atlas; when none is equipped it uses the default, and an atlas that
	/// matches no case leaves the sprite unchanged.
	/// </summary>
	void UpdateHUD()
	{
		int totalCount = 0;
		int earnedCount = 0;
		foreach (var kvp in AchievementManager.Ptr().GetAchievements())
		{
			MyAchievement ach = kvp.Value;
			if (ach.IsCompleted())
			{
				earnedCount += ach.points;
			}
			totalCount += ach.points;
		}
		achPoints.text = earnedCount.ToString() + "/" + totalCount.ToString();

		Inapp iap = Inapp.GetEquippedInapp();
		string forceAtlas = "DefaultPenguin";
		if (iap != null)
		{
			forceAtlas = iap.atlas;
		}
		else
		{
			Debug.LogError("iap is null");
		}

		Debug.Log("atlas:" + forceAtlas);
		if (forceAtlas == "DefaultPenguin" || forceAtlas == "default_penguin")
		{
			penguinSprite.SetSprite("default_penguin");
		}
		else if(forceAtlas == "GirlPenguin")
		{
			penguinSprite.SetSprite("pink_pose");
		}
		else if(forceAtlas == "AdventurerPenguin")
		{
			penguinSprite.SetSprite("adventure_pose");
		}
		else if(forceAtlas == "KnightPenguin")
		{
			penguinSprite.SetSprite("Knight_pose");
		}
		else if(forceAtlas == "EggPenguin")
		{
			penguinSprite.SetSprite("egg_pose");
		}
	}

	void Start()
	{
		if (Everyplay.IsRecording())
		{
			Everyplay.StopRecording();
			UnityEngine.Debug.Log("Stopped recording");
		}

		UpdateHUD();
		shared = this;
		if (Icecream.SessionIcecreams > 0)
		{
			StartIcecreamAnimation();
			// The count-up lasts 0.565 s plus one fifteenth of a second per ice cream, capped at
			// 30. Twelve ice creams give 0.565 + 0.8 = 1.365 s.
			totalTime = 0.565f + Mathf.Clamp(Icecream.SessionIcecreams, 0, 30) / 15f;
			progressStart = 0.565f;
			icecreamTimer = new Timer(totalTime);
			totalIcecreams = CloudPlayerPrefs.Ptr().GetInt("icecreams", CloudPlayerPrefs.DefaultIcecreams);
			// The starting value is the saved total minus this session's ice creams, never below
			// zero. Clearing SessionIcecreams means the animation plays only once.
			startIcecreams = Mathf.Clamp(totalIcecreams - Icecream.SessionIcecreams, 0, totalIcecreams);
			Icecream.SessionIcecreams = 0;
			// The currency label is disabled so it does not overwrite the animated text; it is
			// enabled again when the count-up ends or is stopped.
			icecreamLabel.GetComponent<CurrencyLabel>().enabled = false;
			icecreamLabel.text = startIcecreams.ToString();

		}
		starLabel.text = LevelManager.GetStarCount() + "/" + LevelManager.GetMaxStarCount();

		if (DailyBonus.Check())
		{
			Instantiate(Resources.Load<GameObject>("Prefabs/Popups/DailyBonus"), new Vector3(0, 0, -30f), Quaternion.identity);
			// The daily bonus popup leaves a dim blue tint instead of fading fully clear;
			// FadeDailyBonusOut removes that tint.
			fade.StartFade(Color.black, new Color(0.05f, 0.05f, 0.2f, 0.7f), 0.0f, 0.2f);
		}
		else
		{
			fade.StartFade(Color.black, new Color(0, 0, 0, 0), 0.0f, 0.3f);
		}

		if (Application.platform != RuntimePlatform.WP8Player)
		{
			CheckSpecialReward();
		}
        
		if (GameWasUnlocked)
		{
			GameWasUnlocked = false;
			PopupHelper.ThankYouForPurchasePopup();
		}
	}

	public void FadeDailyBonusOut()
	{
		fade.StartFade(new Color(0.05f, 0.05f, 0.2f, 0.7f), new Color(0, 0, 0, 0), 0.0f, 0.2f);
	}

	public void CheckSpecialReward()
	{
		// Given once per player: the per-player flag must be unset and the shared flag must be 1.
		// GiveSpecialReward sets the player flag and saves.
		if (CloudPlayerPrefs.Ptr().GetInt("receivedSpecialReward", 0) == 0 && CloudPlayerPrefs.SharedPtr().GetInt("specialRewardAndroid", 0) == 1)
		{
			GiveSpecialReward();	
		}
	}

	public void GiveSpecialReward()
	{
		PopupHelper.ThankYouForPurchaseIcecreamPopup(CloudPlayerPrefs.SharedPtr().GetInt("specialRewardIcecreams", 20000), true, "SPECIAL_REWARD");
		CloudPlayerPrefs.Ptr().SetInt("receivedSpecialReward", 1);
		CloudPlayerPrefs.Ptr().Save(false);
	}

	/// <summary>
	/// Shows the shop popup at most once, only when fewer than 40 levels are owned and the player's
	/// ice creams are below the price at index latestLevelPurchase. The flag is set only when the
	/// popup is shown, so later calls check again until then.
	/// </summary>
	public void CheckOutOfIcecreams()
	{
		int showed = CloudPlayerPrefs.Ptr().GetInt("introduceShop", 0);
		if (showed == 0)
		{
			int maxLevelOwned = CloudPlayerPrefs.Ptr().GetInt("latestLevelPurchase", 1);

			if (maxLevelOwned < 40)
			{
				List<int> prices = CloudPlayerPrefs.SharedPtr().GetIntList("levelPrices");
				int maxLevelPrice = prices[maxLevelOwned];
				int icecreams = CloudPlayerPrefs.Ptr().GetInt("icecreams", CloudPlayerPrefs.DefaultIcecreams);

				if (icecreams < maxLevelPrice)
				{
					Instantiate(Resources.Load<GameObject>("Prefabs/Popups/ShopPopup"), new Vector3(0, 0, -30f), Quaternion.identity);
					CloudPlayerPrefs.Ptr().SetInt("introduceShop", 1);
				}
			}
		}
	}

	public void IcecreamEffect()
	{
		ParticleManager.Sparkle.SmallEffect(icecreamIcon.position + new Vector3(0, 0, -4));
		SoundManager.Ptr().Icecream1Sound();
	}

	void Update()
	{
		menuTime += Time.deltaTime;
		// After the 0.565 s lead-in, the label interpolates linearly from the start to the final
		// count, with a sparkle and sound every 0.15 s.
		if (animate && icecreamTimer.Time() > progressStart)
		{
			float progress = (icecreamTimer.Time() - progressStart) / (totalTime - progressStart);	
			icecreamLabel.text = ((int)(startIcecreams + (totalIcecreams - startIcecreams) * progress)).ToString();
			effectTimer += Time.deltaTime;
			if (effectTimer > 0.15f)
			{
				effectTimer = 0;
				IcecreamEffect();
			}
		}
		if (animate && icecreamTimer.Time() > totalTime - progressStart)
		{
			icecreams.Stop();
		}
		// When the timer completes, the exact final count is shown. Clearing animate also makes
		// IsOpen false again, which re-enables map input.
		if (animate && icecreamTimer.Update(DeltaTime.GetPausedTime()))
		{
			icecreamLabel.text = totalIcecreams.ToString();
			animate = false;
			icecreamLabel.GetComponent<CurrencyLabel>().enabled = true;
		}
	}

	public void CloseAll()
	{
		// Does nothing unless something is open. It restores the hidden bases, closes both popups
		// and refreshes the counters, since the overlays may have changed them.
		if (IsOpen())
		{
			CloseShop();
			CloseAchievements();
			buttonBase.SetActive(true);
			icecreamBase.SetActive(true);
			starBase.SetActive(true);

            PurchasePopup.ClosePopup();
			LoadingPopup.ClosePopup();
            UpdateHUD();

		}
	}

	public bool IsOpen()
	{
		return shopOpen || achOpen || animate || Popup.count > 0 || PurchasePopup.IsOpen() || LoadingPopup.IsOpen();
	}

	public void OnDestroy()
	{
		if (shared == this)
		{
			shared = null;
		}
	}

	/// <summary>
	/// Stops the count-up first so it cannot keep IsOpen true or overwrite the label. The prefab is
	/// loaded once and cached, and the shop is parented to the HUD and given its camera.
	/// </summary>
	public void OpenShop()
	{
		menuTime = 0.0f;

		StopIcecreamAnimation();

		Debug.Log("open shop");
		buttonBase.SetActive(false);
		starBase.SetActive(false);
		
		shopOpen = true;
		if (shopPrefab == null)
		{
			shopPrefab = Resources.Load<GameObject>("Prefabs/Shop");
		}
		shop = Instantiate(shopPrefab) as GameObject;
		shop.transform.parent = this.transform;
		shop.transform.localPosition = Vector3.zero;
		shop.GetComponent<Shop>().SetCamera(GetComponent<Camera>());
	}

	public void CloseShop()
	{
		if (shopOpen)
		{
			shopOpen = false;
			Debug.Log("close shop");
			Destroy(shop);
			shop = null;
		}
	}
   
	/// <summary>
	/// Same steps as OpenShop, but the ice cream counter is hidden as well; CloseAchievements shows
	/// it again.
	/// </summary>
	public void OpenAchievements()
	{
		StopIcecreamAnimation();

		menuTime = 0.0f;
		Debug.Log("open achievements");

		icecreamBase.SetActive(false);
		buttonBase.SetActive(false);
		starBase.SetActive(false);

		achOpen = true;
		if (achPrefab == null)
		{
			achPrefab = Resources.Load<GameObject>("Prefabs/AchievementMenu");
		}
		achievements = Instantiate(achPrefab) as GameObject;
		achievements.transform.parent = this.transform;
		achievements.transform.localPosition = Vector3.zero;
		achievements.GetComponent<AchievementMenu>().SetCamera(GetComponent<Camera>());
	}

	public void CloseAchievements()
	{
		if (achOpen)
		{
			icecreamBase.SetActive(true);
			achOpen = false;
			Debug.Log("close achievements");
			Destroy(achievements);
			achievements = null;
		}
	}
}
