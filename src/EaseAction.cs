/*
 * Passes progress unchanged to the wrapped action and takes its duration. It starts flagged
 * isFinished, so UpdateActions drops it when its time ends.
 */
#define LOG_FLAG_ENABLED

using UnityEngine;

public class EaseAction : BaseAction
{
	// Core Variables
	BaseAction innerAction;
	public EaseAction(BaseAction action)
	{
		isFinished = true;
		innerAction = action;
		duration = innerAction.duration;
	}
	
	public override void Update(float time)
	{
		innerAction.Update(time);
	}
}
