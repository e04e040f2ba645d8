/*
 * Action that moves a target's local position linearly to a destination and finishes when
 * normalized time reaches 1.
 */
using UnityEngine;

public class ActionMoveTo : BaseAction
{
	Vector3 targetTo = Vector3.zero;

	Vector3 originalPosition;
	Vector3 positionDelta;
	Vector3 previousPosition;
	bool firstUpdate = true; 

	public ActionMoveTo(GameObject t, Vector3 targetTo, float duration)
	{
		this.isFinished = false;
		target = t;
		this.duration = duration;
		this.targetTo = targetTo;
	}
	
	public override void Update(float time)
	{ 
		if(firstUpdate)
		{
			// Captured on first Update, so the move starts wherever earlier actions left the
			// target.
			previousPosition = originalPosition = target.transform.localPosition;
			positionDelta = targetTo - originalPosition;
			firstUpdate = false;
		}
		
		// From y 10 to 4.85, time 0.5 gives y 7.425.
		target.transform.localPosition = originalPosition + positionDelta * time;
		
		if (time >= 1) isFinished = true;
	}
}
