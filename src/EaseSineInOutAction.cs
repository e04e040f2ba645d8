/*
 * Maps progress through −0.5·(cos(πt) − 1), which eases both ends; e.g. t 0.25 gives about 0.146
 * and t 0.5 gives 0.5.
 */
#define LOG_FLAG_ENABLED

using UnityEngine;

public class EaseSineInOutAction : BaseAction
{
	// Core Variables
	BaseAction innerAction;
	
	public EaseSineInOutAction(BaseAction action)
	{
		isFinished = true;
		innerAction = action;		
		duration = innerAction.duration;
	}
	
	public override void Update(float time)
	{
		innerAction.Update(-0.5f * (Mathf.Cos(time * Mathf.PI) - 1));
	}
}
