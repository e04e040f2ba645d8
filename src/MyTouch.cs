using UnityEngine;

/// <summary>
/// One touch as TouchManager hands it to the object it began on: screen position in pixels, whether
/// it is still over that object's collider, and how far it has moved since it began.
/// </summary>
public class MyTouch
{
	public Vector2 position;
	public bool hitCollider;
	public float totalMovement;

	private Vector2 startPosition;

	public MyTouch(Vector2 position)
	{
		this.position = position;
		startPosition = position;
		hitCollider = true;
	}

	public Vector2 deltaFromStart()
	{
		return position - startPosition;
	}
}
