/*
 * Supplies a per-frame step capped at 0.0333 seconds, which is zero while paused. Real time is
 * kept separately in pausedTime. Pause and Resume also set Unity's timeScale.
 */
using UnityEngine;

public class DeltaTime : MonoBehaviour {

    public static float time;

	public static int spriteUpdateCount;

	public static int maxParticleUpdateCount = 8;

	public static float pausedTime;
	
	static bool paused = false;
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		spriteUpdateCount = 0;

		if(!paused) {
            // The cap keeps a long frame from moving anything more than one 30 fps step.
            time = Mathf.Clamp(Time.deltaTime, 0.0f, 0.0333f);
		}
		else {
            time = 0;

			pausedTime = Mathf.Clamp(Time.unscaledDeltaTime, 0.0f, 0.0333f);
		}

	}

	public static float GetPausedTime() {
		if(paused == false)
			return time;

		return pausedTime;
	}

	public static void Pause() {
		paused = true;

		Time.timeScale = 0;
	}

	public static bool IsPaused() {
		return paused;
	}

	public static void Resume() {
		paused = false;

		Time.timeScale = 1;
	}

}
