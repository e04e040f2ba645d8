/*
 * Action that sets a target's z rotation from 0 to a given angle over normalized time.
 */
using UnityEngine;

public class ActionRotateBy : BaseAction
{
	Vector3 targetTo = Vector3.zero;
	
	Vector3 originalPosition;
	float rotation;
	bool firstUpdate = true; 
	
	public ActionRotateBy(GameObject t, float rotate, float duration)
	{
		this.isFinished = true;
		target = t;
		this.duration = duration;
		this.rotation = rotate;
	}
	
	public override void Update(float time)
	{ 
		// Sets an absolute angle rather than adding to the current one: 90 degrees at time 0.5
		// gives 45. Mathf.Lerp clamps time to 0–1.
		target.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(0, rotation, time));
	}
}
