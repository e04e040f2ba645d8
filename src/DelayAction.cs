/*
 * Runs an inner action after a delay. Duration is the delay plus the inner duration. Past
 * delayTime, the inner action gets progress rescaled over the remaining span; e.g. delay 1, inner
 * 2, elapsed 2 gives 0.5.
 */
#define LOG_FLAG_ENABLED

using UnityEngine;

public class DelayAction : BaseAction 
{
	// Core Variables
	BaseAction innerAction;
	public float delayTime;
	
	public DelayAction(BaseAction action, float delay)
	{
		innerAction = action;
		delayTime = delay;		
		duration = innerAction.duration + delayTime;
		elapsed = 0f;
	}
	
	public void IncreaseElapsed(float amount)
	{
		elapsed += amount;
		// Skipping ahead stops 0.2 s before the delay ends.
		if(elapsed >= delayTime - 0.2f)
		{
			elapsed = delayTime - 0.2f;
		}
	}
	
	public override void Update(float time)
	{			
		if(elapsed >= delayTime)
		{
			innerAction.Update((elapsed - delayTime) / (duration - delayTime));
		}
	}
}
