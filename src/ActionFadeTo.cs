/*
 * Action that fades a target's alpha from its value at first update to a target opacity, keeping
 * the RGB channels.
 */
using UnityEngine;

public class ActionFadeTo : BaseAction 
{
	private Color originalColor;
	private float targetOpacity;
	private float alphaDelta;
	bool firstUpdate = true;

	public ActionFadeTo(GameObject t, float targetOpacity, float duration)
	{
		this.isFinished = true;
		this.target = t;
		this.duration = duration;
		this.targetOpacity = targetOpacity;
	}

	public override void Update(float time)
	{ 
		// Components are looked up on every Update; a tk2dSprite is preferred over a plain
		// Renderer, and with neither the action does nothing.
		tk2dSprite tk2DSprite = target.GetComponent<tk2dSprite>();
		Renderer render = target.GetComponent<Renderer>();
		if(tk2DSprite == null && render == null)
			return;

		if(firstUpdate)
		{
			if(tk2DSprite != null)
				originalColor = target.GetComponent<tk2dSprite>().color;
			else if(render != null)
				originalColor = render.material.color;

			alphaDelta = targetOpacity - originalColor.a;
			firstUpdate = false;
		}

		// From alpha 1 to 0, time 0.25 gives alpha 0.75.
		var nCol = new Color(originalColor.r, originalColor.g, originalColor.b, originalColor.a + alphaDelta * time);
		if(tk2DSprite != null)
			tk2DSprite.color = nCol;
		else if(render != null)
			render.material.color = nCol;
	}
}
