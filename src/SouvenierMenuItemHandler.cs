/*
 * Hides its menu object at start unless the achievement named by souvenierName exists and is
 * completed.
 */
using UnityEngine;

public class SouvenierMenuItemHandler : MonoBehaviour {

	public string souvenierName = string.Empty;

	// Use this for initialization
	void Start () {
		MyAchievement ach = AchievementManager.Ptr().GetAchievement(this.souvenierName);
		
		if(ach == null || ach.IsCompleted() == false){
			Hide();
		}
	}
	
	void Hide () {
		this.gameObject.SetActive(false);
	}
}
