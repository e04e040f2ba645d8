/*
 * Remaps progress with a bounce-out curve made of four parabolas before passing it to the wrapped
 * action. The value reaches 1, then dips back in ever smaller hops.
 */
#define LOG_FLAG_ENABLED

using UnityEngine;

public class EaseBounceOutAction : BaseAction
{
	// Core Variables
	BaseAction innerAction;
	
	public EaseBounceOutAction(BaseAction action)
	{
		isFinished = true;
		innerAction = action;		
		duration = innerAction.duration;
	}
	
	public override void Update(float time)
	{
		float timeNow = bounceTime(time);
		innerAction.Update(timeNow);
	}
	
	private float bounceTime(float time)
	{
		// The segments reach 1 at t = 4/11, 8/11 and 10/11. For example, t = 0.5 falls in the
		// second one: 7.5625 × (0.5 − 0.5455)² + 0.75 ≈ 0.766.
		if(time < 4 / 11f)
		{
			return (121 * time * time) / 16f;
		}
		if(time < 8 / 11f)
		{
			time -= (6 / 11f);
			return (121 / 16f * time* time) + (3 / 4f);
		}
		if(time < (10 / 11f))
		{
			time -= (9 / 11f);
			return (121 / 16f * time * time) + (15 / 16f);
		}
		time -= (21 / 22f);
		return (121 / 16f * time * time) + (63 / 64f);
	}
}
