/*
 * Pins this object to a point given as a fraction of an orthographic camera's visible rectangle,
 * keeping its own z. Awake places it once and records the screen size and fullscreen flag, and
 * Update calls RePosition whenever any of them changes.
 */
using UnityEngine;

public class CameraAnchor : MonoBehaviour
{
	public Vector2 relativePosition;
	public Camera cam;
	private int screenWidth;
	private int screenHeight;
	private bool isFullscreen;

	private void Awake()
	{
		if (cam == null)
		{
			cam = Camera.main;
		}

		Transform camPos = cam.transform;
		Vector3 camSize = new Vector3(cam.orthographicSize * cam.aspect * 2, cam.orthographicSize * 2, 0);
		// With orthographicSize 5 and aspect 16/9 the view is about 17.78 by 10. relativePosition
		// (0,0) is the bottom-left corner, (0.5,0.5) the camera centre and (1,1) the top-right
		// corner.
		transform.position = new Vector3(camPos.position.x - camSize.x * 0.5f + camSize.x * relativePosition.x, 
		                                 camPos.position.y - camSize.y * 0.5f + camSize.y * relativePosition.y, transform.position.z);

		screenWidth = Screen.width;
		isFullscreen = Screen.fullScreen;
		screenHeight = Screen.height;
	}

	private void Start()
	{
	}
	
	private void Update()
	{
		// The comparison runs before the new values are stored, so only frames with a change
		// reposition.
		if (screenWidth != Screen.width || isFullscreen != Screen.fullScreen || screenHeight != Screen.height)
		{
			RePosition();
		}
	
		screenHeight = Screen.height;
		screenWidth = Screen.width;
		isFullscreen = Screen.fullScreen;
	}

	public void RePosition()
	{
		Transform camPos = cam.transform;
		Vector3 camSize = new Vector3(cam.orthographicSize * cam.aspect * 2, cam.orthographicSize * 2, 0);
		transform.position = new Vector3(camPos.position.x - camSize.x * 0.5f + camSize.x * relativePosition.x, 
		                                 camPos.position.y - camSize.y * 0.5f + camSize.y * relativePosition.y, transform.position.z);

	}
}
