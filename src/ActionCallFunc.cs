/*
 * Action that calls a method by name on its target, once, as a step in a sequence.
 */
using UnityEngine;

public class ActionCallFunc : BaseAction 
{
	private string funcName = string.Empty;

	public ActionCallFunc(GameObject target, string function)
	{
		this.funcName = function;
		this.target = target;
		this.duration = 0.001f;
		this.isFinished = false;
	}

	public override void Update(float time)
	{
		if(!isFinished)
		{
			// SendMessage reaches any method with this name on the target's components; setting
			// isFinished makes later Update calls do nothing.
			target.SendMessage(funcName);
			isFinished = true;
		}
	}
}
