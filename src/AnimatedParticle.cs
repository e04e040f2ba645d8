/*
 * Drives one animated sprite particle over a fixed lifetime. Set starts the clock, SetScale and
 * SetFade give start and end values, and Update lerps scale and alpha by the fraction of life
 * used, then deactivates the object once life runs out. Visual refreshes are throttled: each
 * particle updates at most about every 0.035 s, and only while the shared per-frame count in
 * DeltaTime is below its cap.
 */
using UnityEngine;

public class AnimatedParticle : MonoBehaviour 
{
	// Unity Object References
	public tk2dSprite sprite;
	public MySpriteAnimation animator;

	// Core Variables
	Color mColor = Color.white;
	float mLife;
	float startLife;
	float fadeDelay;
	float fadeTo;
	bool fade;
	float alpha = 1f;
	float scale;
	float scaleTo;
	float startScale;

	private const float updateRange = 0.035f;
	private float optTimer;
	private bool resetOptTimer;

	public void Set(string spriteName, float life, Vector3 position)
	{
		// A random start offset spreads particles' refreshes over different frames.
		optTimer = Random.Range(0, updateRange);
		resetOptTimer = false;
		mLife = life;
		startLife = life;		
		sprite.spriteId = sprite.Collection.GetSpriteIdByName(spriteName);
		transform.position = position;
		sprite.FlipX = false;
	}
	
	public void SetScale(float scale, float scaleTo)
	{
		// Set does not reset startScale or scaleTo, so they keep earlier values until this is
		// called again.
		sprite.scale = new Vector3(scale, scale, 1);
		this.scaleTo = scaleTo;
		startScale = scale;
	}

	public void SetFade(float fadeTo, float fadeDelay, float alpha = 1f)
	{
		this.alpha = alpha;
		fade = true;
		this.fadeTo = fadeTo;
		this.fadeDelay = fadeDelay;
		sprite.color = new Color(1, 1, 1, alpha);
	}

	public void SetAnimation(string name, int frames, float duration)
	{
		animator.ClearClips();
		animator.AddAnimationClip("particleAnim", name, frames, duration, false);
		animator.PlayAnimation("particleAnim", false);
	}

	private void Update()
	{
		mLife -= DeltaTime.time;
		optTimer += DeltaTime.time;				
		// Runs from 0 at Set to 1 at end of life; e.g. life 2 with 0.5 left gives 0.75.
		float factor = 1f -(mLife / startLife);
		
		if(optTimer >= updateRange && DeltaTime.spriteUpdateCount < DeltaTime.maxParticleUpdateCount)
		{
			resetOptTimer = true;
			float scaleNow = Mathf.Lerp(startScale, scaleTo, factor);
			sprite.scale = new Vector3(scaleNow, scaleNow, 1f);
		}
		
		if(fade)
		{
			// Fading starts once factor passes fadeDelay, and the rest is rescaled to 0..1; e.g.
			// fadeDelay 0.5 and factor 0.75 give 0.25 / 0.5 = 0.5.
			float timeToFade = (factor - fadeDelay);
			if(timeToFade > 0 && optTimer >= updateRange && DeltaTime.spriteUpdateCount < DeltaTime.maxParticleUpdateCount)
			{
				resetOptTimer = true;
				float time = (1f - fadeDelay);							
				float factorFade = timeToFade / time;
				mColor.a = Mathf.Lerp(alpha, fadeTo, factorFade);
				sprite.color = mColor;
			}
		}
		
		if(mLife < 0) 
		{
			gameObject.SetActive(false);
		}

		// The shared count goes up once per refresh, even when both scale and alpha changed.
		if(resetOptTimer)
		{
			DeltaTime.spriteUpdateCount++;
			resetOptTimer = false;
			optTimer = 0;
		}
	}
}
