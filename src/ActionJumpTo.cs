/*
 * Action that moves a target along a parabolic hop toward a destination in the x-y plane.
 */
using UnityEngine;

public class ActionJumpTo : BaseAction
{
	Vector3 originalPosition;
	Vector3 positionDelta;
	Vector3 delta = Vector3.zero;
	float height;

	public ActionJumpTo(GameObject t, Vector3 targetTo, float height, float duration)
	{
		// Unlike the other actions, the start position is captured when the action is built, not
		// at first update.
		originalPosition = t.transform.localPosition;
		target = t;
		this.duration = duration;
		this.delta = targetTo - originalPosition;
		this.height = height;
	}

	public override void Update(float time)
	{
		float x = (time%1);
		// Arc term 4x(1-x) peaks at height when x is 0.5: height 2 lifts the target by 2 at
		// mid-jump, plus half of delta.y. At time 1 the modulo resets x to 0.
		float y = height*4*x*(1-x);
		y += delta.y*time;
		float horizontal = delta.x*time;
		// Only x and y change; delta.z is ignored.
		target.transform.localPosition = originalPosition + new Vector3(horizontal, y, 0);
	}
}
