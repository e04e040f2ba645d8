/*
 * Remaps progress with a sine of the given period, damped by 2^(−10t), plus 1, so the value
 * overshoots 1 and settles near it.
 */
#define LOG_FLAG_ENABLED

using UnityEngine;

public class EaseElasticOutAction : BaseAction
{
	// Core Variables
	BaseAction innerAction;
	float mPeriod;
	float s;	
	
	public EaseElasticOutAction(BaseAction action, float period = 0.3f)
	{
		isFinished = true;
		mPeriod = period;
		// Shifting by a quarter period makes t = 0 map to exactly 0.
		s = mPeriod / 4;
		innerAction = action;		
		duration = innerAction.duration;
	}
	
	public override void Update(float time)
	{		
		innerAction.Update(Mathf.Pow(2, -10 * time) * Mathf.Sin((time-s)*Mathf.PI*2 / mPeriod) + 1);
	}
}
