/*
 * A paid continue. Start prices it by the current level. Tapping its collider spends that many ice
 * creams to refill lives, return to the checkpoint and remove the offer. With too few ice creams
 * it opens the no-ice-cream popup instead.
 */
using UnityEngine;

public class ContinuePenguin : MonoBehaviour
{
	public MySpriteAnimation animator;
	public tk2dTextMesh priceLabel;

	private int continueCost = 10;

	// Use this for initialization
	private void Start()
    {
		animator.AddAnimationClip("anim", "penguin", 5, 0.6f, true);
		animator.PlayAnimation("anim");

		// Levels 30 and up cost 30, levels 20 to 29 cost 20, and every lower level costs 10.
		if(LevelManager.currentLevel >= 30)
		{
			continueCost = 30;
		}
		else if(LevelManager.currentLevel >= 20)
		{
			continueCost = 20;
		}
		else if(LevelManager.currentLevel >= 10)
		{
			continueCost = 10;
		}
		else
			continueCost = 10;

		priceLabel.text = continueCost.ToString();
		priceLabel.Commit();
	}
	
	// Update is called once per frame
	private void Update()
    {
    }
	
	public void OnTouchBegan(MyTouch t) {
	}
	
	public void OnTouchMoved(MyTouch t) {
	}
	
	public void OnTouchEnded(MyTouch t) {

		if(t.hitCollider) {

			int ic = CloudPlayerPrefs.Ptr().GetInt("icecreams", 500);
			if(ic >= continueCost)
			{
				ic -= continueCost;

				CloudPlayerPrefs.Ptr().SetInt("icecreams", ic);

				Player.shared.ResetLives();
				Player.shared.RestoreToCheckpoint();
				Camera.main.GetComponent<CameraFollow>().MoveToPlayer();
				Object.Destroy (transform.parent.gameObject);
				HUDManager.shared.Reset();
				GA.API.Design.NewEvent("Continue:" + LevelManager.currentLevel);
			}
			else
			{
				Popup p = PopupHelper.NoIcecreamPopup();
				p.cam = Camera.main;
			}
		}
	}
}
