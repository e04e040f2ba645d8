using UnityEngine;

/// <summary>
/// Turns the first touch (or the mouse) into OnTouchBegan, OnTouchMoved and OnTouchEnded messages
/// with a MyTouch, all sent to the collider the touch began on. Of the cameras that see a collider
/// under the touch, the one with the highest depth wins, so HUD and popup cameras come first.
/// </summary>
public class TouchManager : MonoBehaviour
{
	private MyTouch touch;
	private Collider2D touchCollider;
	private Camera touchCamera;

	void Update()
	{
		int touchCount = 0;
		TouchPhase phase = TouchPhase.Moved;
		Vector2 touchPosition = Input.mousePosition;

		if (Input.touchCount > 0)
		{
			touchCount = Input.touchCount;
			phase = Input.GetTouch(0).phase;
			touchPosition = Input.GetTouch(0).position;
		}
		else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
		{
			touchCount = 1;
			if (Input.GetMouseButtonDown(0))
			{
				phase = TouchPhase.Began;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				phase = TouchPhase.Ended;
			}
		}

		if (touchCount == 0)
		{
			return;
		}

		if (phase == TouchPhase.Began)
		{
			BeginTouch(touchPosition);
			return;
		}

		// A touch that began on nothing, or whose object is gone, sends nothing more.
		if (touch == null || touchCollider == null)
		{
			touch = null;
			return;
		}

		Vector2 delta = touchPosition - touch.position;
		touch.totalMovement += delta.magnitude;
		touch.position = touchPosition;
		touch.hitCollider = Physics2D.OverlapPoint(touchCamera.ScreenToWorldPoint(touchPosition)) == touchCollider;

		if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
		{
			MyTouch ended = touch;
			touch = null;
			touchCollider.SendMessage("OnTouchEnded", ended, SendMessageOptions.DontRequireReceiver);
		}
		else if (delta != Vector2.zero)
		{
			touchCollider.SendMessage("OnTouchMoved", touch, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void BeginTouch(Vector2 position)
	{
		touch = null;
		touchCollider = null;
		touchCamera = null;

		foreach (Camera cam in Camera.allCameras)
		{
			Collider2D hit = Physics2D.OverlapPoint(cam.ScreenToWorldPoint(position));
			if (hit != null && (touchCamera == null || cam.depth > touchCamera.depth))
			{
				touchCollider = hit;
				touchCamera = cam;
			}
		}

		if (touchCollider != null)
		{
			touch = new MyTouch(position);
			touchCollider.SendMessage("OnTouchBegan", touch, SendMessageOptions.DontRequireReceiver);
		}
	}
}
