/*
 * Holds the balloon still until the player enters the JUMPTOGOAL state, then moves it right and up
 * with a velocity that grows every frame.
 */
using UnityEngine;

public class BossBalloon : MonoBehaviour 
{
	// Core Variables
	bool start = false;
	Vector3 mVelocity = new Vector3(2, 0, 0);

	void Start () 
	{
		
	}

	void Update () 
	{
		if(!start)
		{
			if(Player.shared.GetState() == PlayerState.JUMPTOGOAL)
			{
				start = true;
			}
			return;
		}

		transform.localPosition += mVelocity * DeltaTime.time;

		mVelocity.x += DeltaTime.time * 3.5f;
		mVelocity.y += DeltaTime.time;
	}
}
