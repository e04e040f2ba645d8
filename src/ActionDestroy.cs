/*
 * Action that destroys its target object on its first update.
 */
using UnityEngine;

public class ActionDestroy : BaseAction 
{
	public ActionDestroy(GameObject target)
	{
		this.isFinished = false;
		this.target = target;
	}

	public override void Update(float time)
	{
		if(!isFinished)
		{
			// Destroy is deferred by Unity until the end of the frame.
			GameObject.Destroy(target);
			isFinished = true;
		}
	}
}
