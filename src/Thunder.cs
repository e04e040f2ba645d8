/*
 * Flashes a lightning sprite with a thunder sound. It waits a random charge time, then shows the
 * renderer and plays the clip. It fades the sprite's alpha over a random short flash, then hides
 * it and picks a new wait.
 */
using UnityEngine;

public class Thunder : MonoBehaviour {
	public AudioClip thunder;
	public tk2dSprite sprite;
	private ThunderState state;
	private float timer;
	private float lightningTime = 3;
	private float showLightningTime = 0.3f;
	Color32 color = new Color32(255,255,255, 255);
	// Use this for initialization
	void Start () {
		lightningTime = Random.Range(3f,6f);
	}
	
	// Update is called once per frame
	void Update () {
		if (state == ThunderState.CHARGE){
			timer += DeltaTime.time;
			if (timer>lightningTime){
				timer = 0;
				state = ThunderState.SHOW;
				showLightningTime = Random.Range(0.15f,0.5f);
				GetComponent<Renderer>().enabled = true;
				SoundManager.Ptr().ThunderSound(thunder);

			}
		}else if (state == ThunderState.SHOW){
			timer += DeltaTime.time;
			// Alpha falls linearly with the remaining flash time and is capped at 200; with a 0.3
			// s flash and 0.15 s elapsed it is 127.
			int colorValue = (int) Mathf.Clamp((showLightningTime-timer)/showLightningTime*255,0,200);
			color.a = (byte) colorValue;
			sprite.color = color;
			if (timer>showLightningTime){
				state = ThunderState.CHARGE;
				lightningTime = Random.Range(0.5f,10);
				GetComponent<Renderer>().enabled = false;
				
			}
		}
	}
}
