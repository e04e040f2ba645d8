/*
 * Drives one purchasable pack of level buttons, offered once its connectingLevel is unlocked and
 * rated. Awake grants the pack in the full game. Start decides whether the purchase button shows
 * and at what price, and Update reveals it later once the connecting level gains a rating.
 * TryPurchasePack spends ice creams from CloudPlayerPrefs, and OpenLevels then writes the unlock
 * and purchase flags and refreshes each button's visuals in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelPackController : MonoBehaviour
{
	public List<Transform> levels = new List<Transform>();
	public string packID;
	public int cost = 1000;
	
	public int connectingLevel = 4;
	
	private bool purchased = false;
	public GameObject purchaseButton;

	void Awake()
	{
		// In the full game the pack opens once the connecting level is unlocked, purchased and
		// rated, which happens before Start reads the first level's purchase flag.
		if(LevelManager.IsFullGame() && !LevelManager.IsLevelLocked(connectingLevel) && LevelManager.IsLevelPurchased(connectingLevel) && LevelManager.GetLevelRating(connectingLevel) > 0)
		{
			for(int i = 0; i < levels.Count; ++i)
			{
				int levelNumber = levels[i].GetComponent<LevelButton>().levelNumber;
				LevelManager.UnlockLevel(levelNumber);
				LevelManager.SetLevelPurchased(levelNumber);
			}
		}
	}
	
	// Use this for initialization
	void Start()
	{
		// The first button's level stands for the whole pack, since OpenLevels and Awake mark
		// every pack level purchased together.
		if(LevelManager.IsLevelPurchased(levels[0].GetComponent<LevelButton>().levelNumber))
		{
			purchased = true;
			purchaseButton.SetActive(false);
		}
		else if(!LevelManager.IsLevelLocked(connectingLevel) && LevelManager.GetLevelRating(connectingLevel) > 0)
		{
			if(LevelManager.IsLevelPurchased(levels[0].GetComponent<LevelButton>().levelNumber))
			{
				purchaseButton.SetActive(false);
				purchased = true;
			}
			else
			{
				// A price stored under packID overrides the cost set on the component.
				cost = CloudPlayerPrefs.SharedPtr().GetInt(packID, cost);
				purchaseButton.GetComponent<ButtonPriceHelper>().SetPrice(cost);
				purchaseButton.SetActive(true);
			}
		}
		else
		{
			purchaseButton.SetActive(false);
		}
	}
	
	void Update()
	{
		// purchased is tested first, so the check stops before touching purchaseButton once
		// TryPurchasePack has destroyed it.
		if(!purchased && !purchaseButton.activeInHierarchy && LevelManager.GetLevelRating(connectingLevel) > 0)
		{
			purchaseButton.SetActive(true);
			UnlockEffect();
		}
	}
	
	public void TryPurchasePack()
	{
		if(!purchased)
		{
			// The balance defaults to 500 when unset, the same default passed to ChangeInt below.
			int totalIcecreams = CloudPlayerPrefs.Ptr().GetInt("icecreams", 500);
			if(totalIcecreams >= cost)
			{
				purchased = true;
				OpenLevels();
				PurchaseEffect();
				Destroy(purchaseButton);
				
				CloudPlayerPrefs.Ptr().ChangeInt("icecreams", -cost, 500);
                CloudPlayerPrefs.Ptr().Save(false);
			}
			else
			{
				PopupHelper.NoIcecreamPopup();
			}
		}
	}
	
	private void OpenLevels()
	{
		for(int i = 0; i < levels.Count; ++i)
		{
			LevelButton lb = levels[i].GetComponent<LevelButton>();
			lb.purchased = true;
			lb.locked = false;
			LevelManager.UnlockLevel(lb.levelNumber);
			LevelManager.SetLevelPurchased(lb.levelNumber);
			int rating = LevelManager.GetLevelRating(lb.levelNumber);
			lb.levelNumberLabel.gameObject.SetActive(true);
			lb.lockSprite.gameObject.SetActive(false);
			
			if(rating == 0)
			{
				lb.ratingSprite.gameObject.SetActive(false);
			}
			else
			{
				lb.ratingSprite.gameObject.SetActive(true);
				lb.ratingSprite.spriteId = lb.ratingSprite.Collection.GetSpriteIdByName("levelStar"+rating.ToString());
			}
			
			if(LevelManager.IsKeyCollected(lb.levelNumber))
			{
				lb.key.SetActive(true);
			}
			else
			{
				lb.key.SetActive(false);
			}
			
			lb.SetSpriteNormal();
		}
	}
	
	private void UnlockEffect()
	{
		ParticleManager.Sparkle.SmallEffect(purchaseButton.transform.position + new Vector3(0, 0, -4));
	}
	
	private void PurchaseEffect()
	{
		SoundManager.Ptr().CheckpointSound();
		for(int i = 0; i < levels.Count; ++i)
			ParticleManager.Sparkle.SmallEffect(levels[i].position + new Vector3(0, 0, -4));
	}
}
