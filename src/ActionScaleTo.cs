/*
 * Action that scales a target's local scale linearly from its scale at first update to a target
 * scale.
 */
using UnityEngine;

public class ActionScaleTo : BaseAction
{
	Vector3 targetTo = Vector3.zero;

	Vector3 originalScale;
	Vector3 scaleDelta;
	bool firstUpdate = true; 
	Transform targetTransform;

	public ActionScaleTo(GameObject t, Vector3 targetTo, float duration)
	{
		this.isFinished = true;
		this.target = t;
		targetTransform = t.transform;
		this.duration = duration;
		this.targetTo = targetTo;
	}
	
	public override void Update(float time)
	{ 
		if(firstUpdate)
		{
			// Captured on first Update so the scale starts from its value when the action begins.
			originalScale = targetTransform.localScale;
			scaleDelta = targetTo - originalScale;
			firstUpdate = false;
		}
		
		// From scale 1 to 2 at time 0.5 gives 1.5 on each axis.
		targetTransform.localScale = originalScale + scaleDelta * time;
	}
}
