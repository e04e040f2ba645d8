/*
 * Runs the credits scene. It fades in, picks a background prefab depending on whether the game was
 * just finished, and scrolls the credits upward in a loop. Going back fades out and loads the main
 * menu.
 */
using UnityEngine;
using System.Collections;

public class Credits : MonoBehaviour
{
	/// <summary>
	/// Cleared on its first read in Start, so the finish achievement and the finished-game
	/// background appear only on that visit.
	/// </summary>
	public static bool GameFinished = false;
	public ScreenFade fade;
	public Transform credits;

	bool close = false;

	public void UnlockEverything() {
		LevelManager.UnlockEverything(40);
	}

	private void Start ()
	{
		fade.StartFade (Color.black, new Color(0, 0, 0, 0), 0.1f, 0.4f);


		if(GameFinished) {
			GameFinished = false;
			AchievementManager.Ptr().GetAchievement("FINISH_BOSS").Complete(true);
			CloudPlayerPrefs.Ptr().Save(true);

			GameObject background = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/GameFinishedBackground"));

			Vector3 size = new Vector3(GetComponent<Camera>().orthographicSize * GetComponent<Camera>().aspect, GetComponent<Camera>().orthographicSize, 0);
			Bounds bounds =  background.GetComponent<Renderer>().bounds;
			// The larger ratio makes the background cover the whole view, so one axis may
			// overflow.
			float mul = Mathf.Max(size.x / bounds.extents.x, size.y / bounds.extents.y); 
			background.transform.localScale = new Vector3(mul, mul, mul);
		}
		else {
			GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/CreditsBackground"));
		}

	}

	public void BackButton ()
	{		
		if (!close)
		{
			close = true;
			fade.StartFade (new Color(0, 0, 0, 0), Color.black, 0, 0.2f);
			MainMenu.startWithFade = true;
			StartCoroutine ("LoadMainMenu");
		}
	}

	Vector3 velocity = new Vector3(0, 1.5f, 0);

	private void Update ()
	{
		Vector3 pos = credits.localPosition + velocity * DeltaTime.time;

		float p = credits.transform.position.y;

		// Past world y 15 the credits wrap to -15. Each wrap completes the watch-credits
		// achievement again, if that achievement exists.
		if(p > 15) {
			pos.y = -15;

			MyAchievement a = AchievementManager.Ptr().GetAchievement("WATCH_CREDITS");
			if(a != null)
				a.Complete(true);
		}

		credits.localPosition = pos;
		
		//Back button is pressed

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackButton();
		}
	}

	private IEnumerator LoadMainMenu ()
	{
		AsyncOperation async = Application.LoadLevelAsync ("mainmenu");

		// Activation is held back for 0.2 seconds so the fade-out can finish before the scene
		// switches.
		async.allowSceneActivation = false;

		yield return new WaitForSeconds(0.2f);

		async.allowSceneActivation = true;

		yield return async;
	}
}
