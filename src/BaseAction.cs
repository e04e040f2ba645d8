/*
 * Base type for timed actions. Tick adds dt to elapsed, clamps it at duration, calls Update with
 * progress 0..1 and returns true once the end is reached. The static helpers tick a list from the
 * back so RemoveAt skips nothing, dropping actions that have reached their end and are flagged
 * isFinished.
 */
#define LOG_FLAG_ENABLED

using UnityEngine;
using System.Collections.Generic;

public class BaseAction
{
	// Unity Object References
	public GameObject target;

	// Core Variables
	protected float elapsed = 0;
	public bool isFinished = false;
	public float duration = 0.001f;

	public BaseAction ()
	{
	}

	public static void UpdateActions(List<BaseAction> actions)
	{
		for(int i = actions.Count - 1; i >= 0; i--)
		{
			if(actions[i].Tick(DeltaTime.time) && actions[i].isFinished)
				actions.RemoveAt(i);
		}
	}
	public static void UpdateActionsPaused(List<BaseAction> actions)
	{
		for(int i = actions.Count - 1; i >= 0; i--)
		{
			if(actions[i].Tick(DeltaTime.GetPausedTime()) && actions[i].isFinished)
				actions.RemoveAt(i);
		}
	}
	
	public virtual void Update(float time) 
	{
	
	}
	
	public bool Tick(float dt) 
	{
		bool retValue = false;
		elapsed += dt;
		if(elapsed >= duration)
		{
			retValue = true;
			elapsed = duration;
		}
		
		Update(elapsed / duration);		
		return retValue;
	}
}
