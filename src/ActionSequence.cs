/*
 * Plays its child actions one after another. Tick advances this sequence's elapsed, and Update
 * hands the change since the last call to the head action, then finishes and drops that head once
 * its share of time is used.
 */
#define LOG_FLAG_ENABLED

using UnityEngine;
using System.Collections.Generic;

public class ActionSequence : BaseAction 
{
	// Core Variables
	float headStartElapsed;
	float prevElapsed;
	public List <BaseAction> actions = new List<BaseAction>();
	
	public ActionSequence() 
	{
		duration = 0f;
	}
	
	public void AddAction(BaseAction action)
	{		
		actions.Add(action);
		duration += action.duration;
	}
	
	public override void Update(float time)
	{
		if(actions.Count > 0)
		{
			float headProgress = (elapsed - headStartElapsed) / actions[0].duration;
						
			actions[0].Tick(elapsed - prevElapsed);
			// The 0.999 threshold lets float rounding still end the head; the forced Update(1)
			// then puts it exactly at its end state.
			if(headProgress >= 0.999f)
			{
				headStartElapsed += actions[0].duration;
				actions[0].Update(1);
				actions.RemoveAt(0);
			}
			prevElapsed = elapsed;
		}
		else
		{
			isFinished = true;
		}
	}
}
