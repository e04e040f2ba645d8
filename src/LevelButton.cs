/*
 * Drives one button on the level-select map. Start reads the level's locked, purchased and
 * pending-animation state, plus the per-level shop record, and then shows the button in one of
 * four ways: hidden, open with its rating and key, playing a delayed unlock effect, or with an
 * icecream price button. Touch callbacks swap between cached sprite ids, and a short tap on an
 * open level loads its scene after a delay.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class LevelButton : MonoBehaviour {
	public tk2dSprite buttonSprite;
	public string pressedSprite;
	
	public TextMeshPro levelNumberLabel;

	public GameObject key;
	public tk2dSprite ratingSprite;
	public tk2dSprite lockSprite;

	Vector3 labelPos;
	public int levelNumber;

	bool isPressed;
	
	/// <summary>
	/// Sprite ids used by Press and Release. They start as the original pair, and SetSpriteHidden
	/// replaces both with the hidden sprite.
	/// </summary>
	int normalID;
	int pressedID;
	
	int origNormalID;
	int origPressedID;

	public bool locked;
	public bool purchased;
	public bool forceVisible;
	public int cost = 5;

	public static bool loading = false;

	bool animation = false;

	GameObject buyButton;

	Inapp inapp;
	
	public void SetSpriteNormal(){
		buttonSprite.SetSprite(origNormalID);
		normalID = origNormalID;
		pressedID = origPressedID;
	}
	void SetSpriteHidden(){
		buttonSprite.SetSprite("levelHidden");
		pressedSprite = "levelHidden";
		
		normalID = buttonSprite.spriteId;
		pressedID = buttonSprite.Collection.GetSpriteIdByName(pressedSprite);
	}

	// Use this for initialization
	public void Start () {
		// The shop record is keyed per level, so level 12 checks "PURCHASE_LEVEL12". A purchase
		// made in the shop is picked up below.
		inapp = new Inapp("PURCHASE_LEVEL"+levelNumber, false, "none");

		// Cache the sprite ids set in the scene before any branch changes them, so SetSpriteNormal
		// can restore them later.
		origNormalID = normalID = buttonSprite.spriteId;
		origPressedID = pressedID = buttonSprite.Collection.GetSpriteIdByName(pressedSprite);
		
		labelPos = levelNumberLabel.transform.localPosition;

		// check if level is locked or not
		locked = LevelManager.IsLevelLocked(levelNumber);
		purchased = LevelManager.IsLevelPurchased(levelNumber);
		if (!purchased && inapp.IsBought()){
			// level has been purchased before in shop
			LevelManager.SetLevelPurchased(levelNumber);
			purchased = true;
		}


		// Locked wins over purchased. An unpurchased level with a pending animation plays the
		// unlock effect first and only then gets its price button.
		if (locked){
			// hide all if locked
			levelNumberLabel.gameObject.SetActive(false);

			if (!forceVisible){
				SetSpriteHidden();
			}
		} else if (purchased){
			// if level is purchased, open it!
			OpenLevel();

			if (LevelManager.GetLevelAnimation(levelNumber)){
				LevelManager.ClearLevelAnimation(levelNumber);

				// The key is hidden now and brought back by KeyEffect after 0.7 seconds, with
				// sound and sparkles.
				key.SetActive(false);

				Invoke ("KeyEffect", 0.7f);
			}
		} else if (LevelManager.GetLevelAnimation(levelNumber)) {
			LevelManager.ClearLevelAnimation(levelNumber);
			
			levelNumberLabel.gameObject.SetActive(false);

			// start opening
			buttonSprite.SetSprite ("levelHidden");
			pressedSprite = "levelHidden";

			Invoke ("OpenEffect", 2);



		} else {
			// create buy button
			CreatePurchaseButton();
		}	
	}

	void OpenLevel(){
		// A rating of 0 hides the star sprite. Any other rating r selects the sprite "levelStar"
		// plus r, so 2 gives "levelStar2".
		int r = LevelManager.GetLevelRating(levelNumber);

		levelNumberLabel.gameObject.SetActive (true);
		lockSprite.gameObject.SetActive (false);
		
		if (r == 0){
			ratingSprite.gameObject.SetActive(false);
		} else {
			ratingSprite.gameObject.SetActive(true);
			ratingSprite.spriteId = ratingSprite.Collection.GetSpriteIdByName("levelStar" + r.ToString());
		}

		key.SetActive(LevelManager.IsKeyCollected(levelNumber));

	}

	void KeyEffect(){
		SoundManager.Ptr().KeySound();
		
		key.SetActive(true);
		
		ParticleManager.Sparkle.SmallEffect(key.transform.position + new Vector3(0, 0, -6));
	}
	
	
	void OpenEffect(){
		levelNumberLabel.gameObject.SetActive (false);
		lockSprite.gameObject.SetActive (true);
		SetSpriteNormal();

		
		SoundManager.Ptr().CheckpointSound();
		ParticleManager.Smoke.BounceEffect(transform.position + new Vector3(0, 0, -6));
		CreatePurchaseButton();
	}


	public void CreatePurchaseButton(){
		// Levels above 40 get no price button, and the method returns before touching the label or
		// the lock.
		if (levelNumber > 40){
			return;
		}
		levelNumberLabel.gameObject.SetActive(false);
		lockSprite.gameObject.SetActive (true);
		
		buyButton = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/LevelPurchaseButton"),Vector3.zero,Quaternion.identity);
		buyButton.transform.parent = transform;
		buyButton.transform.localPosition = new Vector3(0, -0.4f, -1);
		buyButton.GetComponent<Button>().target = gameObject;
		
		// check if we need to update the icecream cost (downloaded the first time)
		List<int> levelPrices = CloudPlayerPrefs.SharedPtr().GetIntList("levelPrices");
		// A downloaded price list, when present, is indexed from level 1 at slot 0, so level 12
		// uses levelPrices[11]. Otherwise the inspector cost stays.
		if (levelPrices.Count > 0){
			cost = levelPrices[levelNumber-1];
		}
		
		// if unlocking the full game, fix the level cost to only 1 icecream
		if (LevelManager.IsFullGame()){
			cost = 1;
		}
		
		buyButton.GetComponent<ButtonPriceHelper>().SetPrice(cost);

		
	}

	// called by the button
	public void TryPurchaseLevel(){
		// buyButton is cleared on success, so a second call after buying does nothing.
		if (buyButton != null){
			// A missing icecream count reads as 500.
			int icecreams = CloudPlayerPrefs.Ptr().GetInt("icecreams",500);
			
			if (icecreams >= cost){
				// you have enough to buy this level!
				LevelManager.SetLevelPurchased(levelNumber);
				purchased = true;
				
				Destroy(buyButton);
				buyButton = null;
				
				OpenLevel();
				PurchaseEffect();
				inapp.Buy(-cost,0,true);
			} else {
				// not enough icecream!!
				PopupHelper.NoIcecreamPopup();
			}

		}
	}

	void PurchaseEffect(){
		SoundManager.Ptr().CheckpointSound();
				
		ParticleManager.Sparkle.SmallEffect(transform.position + new Vector3(0, 0, -6));
	}


	void Update () {

	}


 	void OnTouchBegan(MyTouch touch){
		Press();
	}

 	void OnTouchMoved(MyTouch touch){
		// The press follows the finger. It stays down while the touch is over the collider and has
		// moved under 40 units, and is released otherwise.
		if (touch.hitCollider && touch.totalMovement < 40 ){
		Press();
		} else {
			Release();
		}

	}

	void Press(){
		buttonSprite.spriteId = pressedID;
		isPressed = true;

		if (!locked){
			levelNumberLabel.faceColor = new Color(0.6f,0.6f,1);
			levelNumberLabel.transform.localPosition = labelPos + new Vector3(0, -0.05f, 0);
		}
	}
	void Release(){
		
		buttonSprite.spriteId = normalID;
		isPressed = false;

		if (!locked){
			levelNumberLabel.faceColor = Color.white;
			levelNumberLabel.transform.localPosition = labelPos;
		}
	}

 	void OnTouchEnded(MyTouch touch){
		// Only a tap that ends on the collider with under 15 units of movement counts. The static
		// loading flag blocks a second load from any button until StartActualLoad clears it.
		if (touch.hitCollider && touch.totalMovement < 15)
		{
			SoundManager.Ptr().ButtonSound();
			
			if (!loading && !locked && purchased && touch.totalMovement < 40)
			{
				WorldCameraController.shared.LoadAnimation();

				CloudPlayerPrefs.Ptr().SetInt("previousPlayedLevel", levelNumber);
				CloudPlayerPrefs.Ptr().Save(false);
				LevelManager.currentLevel = levelNumber;
				loading = true;
				AchievementManager.Ptr().cam = null;
				
				
				// The scene load runs 0.3 seconds after the load animation starts, and the map HUD
				// is hidden meanwhile.
				Invoke ("StartActualLoad", 0.3f);
				
				WorldMapHUDManager.shared.buttonBase.SetActive(false);
				WorldMapHUDManager.shared.icecreamBase.SetActive(false);
				WorldMapHUDManager.shared.starBase.SetActive(false);	
			}
		}
		

		Release();
	}
	
	void StartActualLoad(){
		// Scene names by level: 1 loads "intro1", 20 loads "midboss_intro", 40 loads "boss_intro",
		// and any other n loads "level" plus n, so 7 gives "level7".
		if (levelNumber != 40 && levelNumber != 20){
			Resources.UnloadUnusedAssets();
			if(levelNumber == 1){
				Application.LoadLevel("intro1");
			}else{
				Application.LoadLevel("level"+levelNumber);
			}
			loading = false;

		}else if (levelNumber == 20){
			Resources.UnloadUnusedAssets();
			Application.LoadLevel("midboss_intro");
			loading = false;

		} else if (levelNumber == 40){
			Resources.UnloadUnusedAssets();
			Application.LoadLevel("boss_intro");
			loading = false;
		}
	}
}
