/*
 * Raises progress to the power 1/rate before passing it on, so a rate above 1 moves fast early;
 * e.g. rate 2 and t 0.25 give 0.5.
 */
#define LOG_FLAG_ENABLED

using UnityEngine;

public class EaseOutAction : BaseAction
{
	// Core Variables
	BaseAction innerAction;
	float rate = 1.0f;
	
	public EaseOutAction(BaseAction action, float rate)
	{
		this.rate = rate;
		isFinished = true;
		innerAction = action;		
		duration = innerAction.duration;
	}

	public override void Update(float time)
	{
		innerAction.Update(Mathf.Pow(time, 1 / rate));
	}
}
