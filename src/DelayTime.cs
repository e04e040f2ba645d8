/*
 * An empty action that only lasts for the duration it is given.
 */
#define LOG_FLAG_ENABLED

using UnityEngine;

public class DelayTime : BaseAction 
{
	public DelayTime(float duration)
	{
		this.duration = duration;
	}
	
	public override void Update(float time)
	{			
		
	}
}
