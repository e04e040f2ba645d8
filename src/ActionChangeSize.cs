/*
 * Action that resizes a sliced sprite linearly from its size at first update to a target size.
 */
using UnityEngine;


public class ActionChangeSize : BaseAction
{
	Vector2 originalSize;
	Vector2 targetTo = Vector2.zero;
	Vector2 sizeDelta;
	bool firstUpdate = true; 
	tk2dSlicedSprite sprite;

	public ActionChangeSize(tk2dSlicedSprite s, Vector2 targetTo, float duration)
	{
		this.isFinished = true;
		this.target = s.gameObject;
		sprite = s;
		this.duration = duration;
		this.targetTo = targetTo;
	}
	
	public override void Update(float time)
	{ 
		if(firstUpdate)
		{
			// The start size is read on first Update rather than in the constructor, so it
			// reflects the sprite when the action actually begins.
			originalSize = sprite.dimensions;
			sizeDelta = targetTo - originalSize;
			firstUpdate = false;
		}
		
		// From (2,1) to (4,1) at time 0.5 gives (3,1).
		sprite.dimensions = originalSize + sizeDelta * time;
	}
}
