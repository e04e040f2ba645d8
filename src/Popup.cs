using UnityEngine;

/// <summary>
/// Modal popup: counted in count while it exists, placed under its camera on Start, and on closing
/// sends onCloseMessage to onCloseTarget and destroys itself.
/// </summary>
public class Popup : MonoBehaviour
{
	public static int count = 0;

	// Close() is refused while this is false; ForceClose() is not.
	public bool allowRemove = true;

	// The camera the popup is shown on; when not set, HUDCamera.shared, else Camera.main.
	public Camera cam;

	public GameObject onCloseTarget;
	public string onCloseMessage = string.Empty;

	void Awake()
	{
		count++;
	}

	void Start()
	{
		if (cam == null)
			cam = HUDCamera.shared;

		if (cam == null)
			cam = Camera.main;

		// Centred on the camera, keeping its own depth, and moved along with it.
		Vector3 p = transform.position;
		p.x = cam.transform.position.x;
		p.y = cam.transform.position.y;
		transform.position = p;
		transform.parent = cam.transform;
	}

	void OnDestroy()
	{
		count--;
	}

	public void Close()
	{
		if (!allowRemove)
			return;

		ForceClose();
	}

	public void ForceClose()
	{
		if (onCloseTarget != null && !string.IsNullOrEmpty(onCloseMessage))
			onCloseTarget.SendMessage(onCloseMessage);

		Destroy(gameObject);
	}
}
