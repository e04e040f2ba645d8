/*
 * Rocks and bobs a marker with sine waves. Start hides it once levelCheck is rated or levelCheck2
 * is locked. It then shows bossSprite only when levelCheck is 40 and rated.
 */
using UnityEngine;

public class BossLevelAttention : MonoBehaviour 
{
	// Core Variables
	private Vector3 originalPosition;
	public int levelCheck;
	public int levelCheck2;
	private float mEffect;

	// Unity Object References
	public GameObject bossSprite;

	void Start () 
	{
		originalPosition = transform.localPosition;

		if(LevelManager.GetLevelRating(levelCheck) > 0 || LevelManager.IsLevelLocked(levelCheck2))
		{
			gameObject.SetActive(false);
			if(levelCheck == 40 && LevelManager.GetLevelRating(levelCheck) > 0)
			{
				bossSprite.SetActive(true);
			}
			else
			{
				bossSprite.SetActive(false);
			}
		}
	}

	void Update () 
	{
		mEffect += DeltaTime.time * 3;
		transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Sin(mEffect*1) * 10));
		// Rotation swings by up to 10 degrees, and the bob of up to 8/60 units runs three times as
		// fast.
		transform.localPosition = originalPosition + new Vector3(0, Mathf.Sin(mEffect*3) * 8.0f/60.0f, 0);
	}
}
