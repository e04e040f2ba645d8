/*
 * Maps progress through 1 − cos(t·π/2), which starts slowly and reaches 1 at t = 1; e.g. t 0.5
 * gives about 0.293.
 */
#define LOG_FLAG_ENABLED

using UnityEngine;

public class EaseSineInAction : BaseAction
{
	// Core Variables
	BaseAction innerAction;
	
	public EaseSineInAction(BaseAction action)
	{
		isFinished = true;
		innerAction = action;		
		duration = innerAction.duration;
	}
	
	public override void Update(float time)
	{
		innerAction.Update(1 + (Mathf.Cos(time * Mathf.PI * 0.5f) * -1));
	}
}
