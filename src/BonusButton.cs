/*
 * A world-map button for one bonus level that shows, unlocks and starts it. Start keeps it hidden
 * until the level in fromLevelNumber has a rating, and while it stays hidden Update runs
 * CompleteCheck each frame until one appears. CompleteCheck sets the sprite, price and lock state
 * and plays reveal, unlock or key effects once, driven by flags in CloudPlayerPrefs and
 * LevelManager. TryUnlockLevel spends keys to unlock, and a tap that ends on the collider loads
 * the bonus scene after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BonusButton : MonoBehaviour 
{
	// Unity Object References
	public tk2dSprite buttonSprite;
	public string pressedSprite;
	public GameObject levelNumberLabel;
	public GameObject purchaseButton;
	public GameObject key;
	public tk2dSprite ratingSprite;
	public tk2dSprite lockSprite;

	// Core Variables
	public int requiredKeys = 5;
	public int levelNumber;
	public int fromLevelNumber;
	public int keysFrom;
	public int keysTo;
	bool isPressed;
	int normalID;
	int pressedID;
	public bool locked;
	bool animation;

	private bool checkForUnlock = true;

	private GameObject popupPrefab;

	/// <summary>
	/// Static, so one tap blocks every bonus button until StartActualLoad or Load clears it.
	/// </summary>
	public static bool loading = false;

	private void SetNormal()
	{
		buttonSprite.SetSprite("levelButton");
		pressedSprite = "levelButton_pressed";
		normalID = buttonSprite.spriteId;
		pressedID = buttonSprite.Collection.GetSpriteIdByName(pressedSprite);
	}

	private void SetHidden ()
	{
		buttonSprite.SetSprite("levelHidden");
		pressedSprite = "levelHidden";
		normalID = buttonSprite.spriteId;
		pressedID = buttonSprite.Collection.GetSpriteIdByName(pressedSprite);
		levelNumberLabel.SetActive(false);
	}

	private void Start()
	{
		normalID = buttonSprite.spriteId;
		pressedID = buttonSprite.Collection.GetSpriteIdByName(pressedSprite);

		locked = LevelManager.IsLevelLocked(levelNumber);
		bool fromLocked = LevelManager.IsLevelLocked(fromLevelNumber);
		bool hasRating = LevelManager.GetLevelRating(fromLevelNumber) > 0;

		if(!hasRating)
		{
			SetHidden();
			// Remembers that the button was hidden, so CompleteCheck plays the reveal effect once
			// when it later shows still locked.
			CloudPlayerPrefs.Ptr().SetInt("bonushidden" + levelNumber, 1);
			return;
		}

		// In the full game the level is unlocked outright, with no key price.
		if(LevelManager.IsFullGame())
		{
			LevelManager.UnlockLevel(levelNumber);
			locked = false;
		}

		CompleteCheck();
	}

	public void UpdatePrice()
	{
		List<int> prices = CloudPlayerPrefs.SharedPtr().GetIntList("bonusCost");
		if(prices.Count > 0)
		{
			// Prices are indexed by levelNumber / 100; e.g. level 205 reads entry 2. With an empty
			// list the serialized requiredKeys is kept.
			requiredKeys =  prices[levelNumber / 100];
		}

		purchaseButton.GetComponent<ButtonPriceHelper>().SetPrice(requiredKeys);
	}

	private void CompleteCheck()
	{
		UpdatePrice();

		SetNormal();
		
		// Clearing this stops Update from repeating the check each frame.
		checkForUnlock = false;
		if(locked)
		{

			if(CloudPlayerPrefs.Ptr().GetInt("bonushidden" + levelNumber, 0) == 1)
			{
				CloudPlayerPrefs.Ptr().SetInt("bonushidden" + levelNumber, 0);
				ShowEffect();
			}

			levelNumberLabel.SetActive(false);
			lockSprite.gameObject.SetActive(true);

			purchaseButton.SetActive(true);
		}
		else
		{
			bool levelAnimation = LevelManager.GetLevelAnimation(levelNumber);
			bool keyCollected = LevelManager.IsKeyCollected(levelNumber);

			// Newly unlocked without its key: the animation flag is cleared and, if the level has
			// no rating yet, the open effect plays.
			if(levelAnimation && !keyCollected)
			{
				LevelManager.ClearLevelAnimation(levelNumber);

				if(LevelManager.GetLevelRating(levelNumber) == 0)
				{	
					levelNumberLabel.SetActive(false);
					lockSprite.gameObject.SetActive(false);

					OpenEffect();
				}
			}
			else
			{
				OpenLevel();

				// Key already collected with the flag still set: the key is hidden now and shown
				// 0.7 s later by KeyEffect with sound and sparkle.
				if(levelAnimation && keyCollected)
				{
					LevelManager.ClearLevelAnimation(levelNumber);
					key.SetActive(false);
					Invoke("KeyEffect", 0.7f);
				}
			}
		}
	}

	private void KeyEffect()
	{
		SoundManager.Ptr().KeySound();
		key.SetActive(true);
		ParticleManager.Sparkle.SmallEffect(key.transform.position + new Vector3(0 , 0, -6));

	}

	/// <summary>
	/// Counts collected keys over keysFrom..keysTo inclusive, and unlocks a locked level once the
	/// count reaches requiredKeys.
	/// </summary>
	private void CheckOpen()
	{
		int sum = 0;
		for(int i = keysFrom; i <= keysTo; i++)
		{
			if(LevelManager.IsKeyCollected(i))
			{
				sum++;
			}
		}

		if(sum >= requiredKeys && locked)
		{
			locked = false;
			CloudPlayerPrefs.Ptr().SetInt("locked" + levelNumber.ToString(), 0);
			CloudPlayerPrefs.Ptr().SetInt("animation" + levelNumber.ToString(), 1);
		}
	}

	public void TryUnlockLevel()
	{
		// Spare keys are total minus used, clamped to 0..1000; e.g. 12 collected, 5 used and a
		// price of 5 leave 2, stored as keysUsable.
		int keyCount = Mathf.Clamp(LevelManager.GetKeyCount() - LevelManager.GetUsedKeyCount(), 0, 1000);
		if(keyCount >= requiredKeys)
		{
			keyCount -= requiredKeys;
			CloudPlayerPrefs.Ptr().SetInt("keysUsable", keyCount);
			// Clearing locked before CompleteCheck sends it down the unlocked branch, where the
			// animation flag set below drives the open effect.
			locked = false;
			checkForUnlock = true;
			CloudPlayerPrefs.Ptr().SetInt("locked" + levelNumber.ToString(), 0);
			CloudPlayerPrefs.Ptr().SetInt("animation" + levelNumber.ToString(), 1);

			purchaseButton.SetActive(false);

			CompleteCheck();
		
			AchievementManager.Ptr().CheckAchievement("UNLOCK_BONUS_LEVEL");
			AchievementManager.Ptr().CheckAchievement("UNLOCK_ALL_BONUS_LEVELS");
		}
		else
		{
			// With too few keys, the key popup prefab is loaded once and cached, and a new popup
			// is created on each try.
			if(popupPrefab == null)
			{
				popupPrefab = Resources.Load("Prefabs/Popups/KeyPopup") as GameObject;
			}

			GameObject popup = Instantiate(popupPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		}
	}

	private void OpenLevel()
	{
		int rating = LevelManager.GetLevelRating(levelNumber);
		levelNumberLabel.SetActive(true);
		lockSprite.gameObject.SetActive(false);

		ratingSprite.gameObject.SetActive(true);
		if(rating == 0)
		{
			ratingSprite.gameObject.SetActive(false);
		}
		else
		{
			// Picks the star sprite by rating; e.g. rating 3 uses levelStar3.
			ratingSprite.spriteId = ratingSprite.Collection.GetSpriteIdByName("levelStar" + rating.ToString());
		}

		key.SetActive(LevelManager.IsKeyCollected(levelNumber));
	}

	private void ShowEffect()
	{
		SoundManager.Ptr().CheckpointSound();
		ParticleManager.Smoke.BounceEffect(transform.position + new Vector3(0, 0, -2));
	}

	private void OpenEffect()
	{
		SoundManager.Ptr().CheckpointSound();
		OpenLevel();
		ParticleManager.Smoke.BounceEffect(transform.position + new Vector3(0, 0, -2));
		ParticleManager.Sparkle.SmallEffect(transform.position + new Vector3(0, 0, -3));
	}

	private void Update()
	{
		if(checkForUnlock && LevelManager.GetLevelRating(fromLevelNumber) > 0)
		{
			CompleteCheck();
		}
	}

	private void OnTouchBegan(MyTouch touch)
	{
		Press();
	}

	private void OnTouchMoved(MyTouch touch)
	{
		// Shows pressed only while over the collider and moved under 40 units in total.
		if(touch.hitCollider && touch.totalMovement < 40)
		{
			Press();
		}
		else
		{
			Release();
		}
	}

	private void Press()
	{
		buttonSprite.spriteId = pressedID;
		isPressed = true;
	}

	private void Release()
	{
		buttonSprite.spriteId = normalID;
		isPressed = false;
	}

	private void OnTouchEnded(MyTouch touch)
	{
		if(touch.hitCollider)
		{
			SoundManager.Ptr().ButtonSound();
			// A tap opens the level only if no load is pending, the level is unlocked and the
			// finger moved under 40 units.
			if(!loading && !locked && touch.totalMovement < 40)
			{
				WorldCameraController.shared.LoadAnimation();
				CloudPlayerPrefs.Ptr().SetInt("previousPlayedLevel", levelNumber);
				LevelManager.currentLevel = levelNumber;
				loading = true;
				AchievementManager.Ptr().cam = null;
				// The scene switch happens 0.3 s later in StartActualLoad, after the camera load
				// animation has begun and the HUD parts are hidden.
				Invoke("StartActualLoad",0.3f);
				WorldMapHUDManager.shared.buttonBase.SetActive(false);
				WorldMapHUDManager.shared.icecreamBase.SetActive(false);
				WorldMapHUDManager.shared.starBase.SetActive(false);
			}
		}

		Release();
	}

	private void StartActualLoad()
	{	
		Resources.UnloadUnusedAssets();
		// Scene names are "bonus" plus the level number, e.g. bonus205.
		Application.LoadLevel("bonus" + levelNumber.ToString());
		loading = false;
	}

	private IEnumerator Load()
	{
		AsyncOperation async = Application.LoadLevelAsync("bonus" + levelNumber.ToString());
		// Scene activation is held for 0.5 s, then allowed.
		async.allowSceneActivation = false;	
		yield return new WaitForSeconds(0.5f);
		async.allowSceneActivation = true;	
		loading = false;
		yield return async;
	}
}
