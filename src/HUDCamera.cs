using UnityEngine;

/// <summary>
/// The camera of the level HUD, set by HUDManager before it opens a popup.
/// </summary>
public class HUDCamera : MonoBehaviour
{
	public static Camera shared;
}
