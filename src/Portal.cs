/*
 * Shows the world-map portal only when LevelManager reports level 21 unlocked. It displays a star
 * count from cloud-saved prefs and spins three rings at different rates. OpenPortalMenu starts the
 * camera animation, hides the map HUD and loads the PortalMenu scene 0.3 s later.
 */
using UnityEngine;

public class Portal : MonoBehaviour {

	public Transform inner;
	public Transform mid;
	public Transform outer;
	public GameObject portalRoot;
	public tk2dTextMesh starLabel;
	float angle = 0;

	public float speed = 10;

	bool locked;

	void Start () {
		locked = LevelManager.IsLevelLocked (21);
		if (locked) {
			portalRoot.SetActive (false);
		} else {
			portalRoot.SetActive (true);
			int collected = CloudPlayerPrefs.Ptr ().GetInt ("portal_stars_collected", 0);
			int max = CloudPlayerPrefs.Ptr ().GetInt ("portal_stars_mx", 0);
			// A stored total of 0 means there is no count yet, so a placeholder is shown.
			if (max > 0) {
				starLabel.text = collected + "/" + max;
			} else {
				starLabel.text = "xx/xx";
			}
			// Commit pushes the new label text to the mesh.
			starLabel.Commit ();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (!locked) {
			angle += DeltaTime.time * speed;
			// All three rings share one angle: the inner ring turns at 1.5×, the middle ring at
			// 0.4× and the outer ring at 0.2×.
			inner.localRotation = Quaternion.Euler (new Vector3 (0, 0, angle * 1.5f));
			mid.localRotation = Quaternion.Euler (new Vector3 (0, 0, angle * 0.4f));
			outer.localRotation = Quaternion.Euler (new Vector3 (0, 0, angle * 0.2f));
		}
	}

	public void OpenPortalMenu()
	{
		WorldCameraController.shared.LoadAnimation();
		AchievementManager.Ptr ().cam = null;

		// The delay gives the camera animation time to start before assets are unloaded and the
		// scene changes.
		Invoke ("StartActualLoad", 0.3f);	
		WorldMapHUDManager.shared.buttonBase.SetActive (false);
		WorldMapHUDManager.shared.icecreamBase.SetActive (false);
		WorldMapHUDManager.shared.starBase.SetActive (false);
	}
	
	void StartActualLoad () {
		Resources.UnloadUnusedAssets();
		Application.LoadLevel ("PortalMenu");
	}

}
