/*
 * Maps progress through sin(t·π/2), which starts fast and flattens near 1; e.g. t 0.5 gives about
 * 0.707.
 */
#define LOG_FLAG_ENABLED

using UnityEngine;

public class EaseSineOutAction : BaseAction
{
	// Core Variables
	BaseAction innerAction;
	
	public EaseSineOutAction(BaseAction action)
	{
		isFinished = true;
		innerAction = action;		
		duration = innerAction.duration;
	}
	
	public override void Update(float time)
	{
		innerAction.Update(Mathf.Sin(time * Mathf.PI * 0.5f));
	}
}
