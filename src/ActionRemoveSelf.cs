/*
 * Action that destroys its target once, with a near-zero duration so it takes effect as a sequence
 * step.
 */
using UnityEngine;

public class ActionRemoveSelf : BaseAction 
{
	public ActionRemoveSelf(GameObject target)
	{
		this.target = target;
		this.duration = 0.001f;
	}

	/// <summary>
	/// isFinished guards against a second Destroy call on later updates.
	/// </summary>
	public override void Update(float time)
	{
		if(!isFinished)
		{
			GameObject.Destroy(target);
			isFinished = true;
		}
	}
}
