/*
 * An action that sets its target GameObject active or inactive on its first Update, then marks
 * itself finished so it never does so again.
 */
#define LOG_FLAG_ENABLED

using UnityEngine;

public class ActionSetActive : BaseAction 
{
	// Core Variables
	bool set;

	public ActionSetActive(GameObject target, bool active) 
	{
		set = active;
		this.target = target;
		duration = 0.01f;
	}

	public override void Update(float time)
	{
		if(!isFinished)
		{
			target.SetActive(set);
			isFinished = true;
		}
	}
}
