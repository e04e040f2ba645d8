/*
 * Completes each listed achievement that exists when the object starts, skips unknown names, then
 * saves level data.
 */
using UnityEngine;
using System.Collections.Generic;

public class EarnAchievement : MonoBehaviour
{
	public List<string> achievements = new List<string>();

	private void Start ()
	{
		foreach(string a in achievements) {
			MyAchievement ma = AchievementManager.Ptr().GetAchievement(a);
			if(ma != null) {
				ma.Complete(true);
			}
		}

		LevelManager.SaveLevelData();
	}
	
	private void Update ()
	{
	
	}
}
