using UnityEngine;

/// <summary>
/// The camera that popups are shown on: a HUD camera with this component sets it when it wakes (the
/// world map's), HUDManager sets the level HUD's before it opens a popup.
/// </summary>
public class HUDCamera : MonoBehaviour
{
	public static Camera shared;

	void Awake()
	{
		shared = GetComponent<Camera>();
	}
}
