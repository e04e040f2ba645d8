/*
 * Repeating countdown: Update adds elapsed time and returns true once the accumulated time reaches
 * the set duration, restarting from zero.
 */
using UnityEngine;

public class Timer {
	
	private float mTime;
	private float mTimer;
	
	public Timer(float time)
	{
		mTime = time;
		mTimer = 0;
	}
	
	public void Set (float time)
	{
		mTime = time;
	}
	
	public void SetTime (float time)
	{
		mTimer = time;
	}
	
	public void SetEnd ()
	{
		mTimer = mTime;
	}
	
	//Call at end of Update
	public bool Update (float dt)
	{
		mTimer += dt;
		if (mTimer>=mTime)
		{
			// Any overshoot is discarded: with a 1 s duration and 0.7 s accumulated, adding 0.4 s
			// fires and restarts at 0.
			mTimer = 0;
			return true;
		}
		return false;
	}
	
	public void Reset ()
	{
		mTimer = 0;
	}
	
	public float Time ()
	{
		return mTimer;
	}
	
	public float MaxTime ()
	{
		return mTime;
	}
	
	public float Progress (){
		return Mathf.Clamp(mTimer/mTime,0,1);
	}
	
	public float ProgressInvert (){
		return Mathf.Clamp(1 - mTimer/mTime,0,1);
	}
}
