/*
 * Drags this object with one touch or the held left mouse button and lets it coast after release.
 * During a drag the object sits at its start position minus the scaled world offset from the drag
 * start. On release the last three frame deltas are averaged into a velocity, which is capped,
 * applied and decayed each frame, while scrollLimitBottom pulls the object back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SwipeScrolling : MonoBehaviour
{
	private Vector3 oldTouchPos;												// old touchposition is old, because we need to know the movement delta on every frame
	private Vector3 startTouchPosition;
	private Vector3 startPosition;
    private Vector3 velocity;
    public bool inverse_x;
	public bool inverse_y;
	public bool lock_x;
	public bool lock_y;
	public float deacceleration = 0.9f;											// higher value = slower deacceleration
	public float moveSpeed = 1;
	public float maxSpeedY = 20;
    private Queue<Vector3> avgDelta = new Queue<Vector3>();
	
	public Transform scrollLimitTop;
	public Transform scrollLimitBottom;
	
	public float height;
	
	float left;
	float right;
	float areaWidth = 1;
	
	Bounds b;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // determine touch or mouse button
        int touchCount = 0;
        // Stays Moved for a held mouse button with no press or release this frame.
        TouchPhase phase = TouchPhase.Moved;
        Vector3 touchPosition = Input.mousePosition;
        
        if (Input.touchCount > 0)
        {
            touchCount   = Input.touchCount;
            phase        = Input.GetTouch(0).phase;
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

        if (touchCount == 1)
        {
            if (phase == TouchPhase.Began)
            {
                startTouchPosition = touchPosition;                                         // save startposition
                startPosition = transform.position;                                         // save the starting world position
				// A new drag cancels any coasting left from the previous release.
				velocity = Vector3.zero;
				avgDelta.Clear();
            }
			else if (phase == TouchPhase.Moved) // calculate deltaMovement to apply it on objects
            {
                // calculate 3D delta between screenspace touch movement
                Vector3 screenSpaceTouchPos = Camera.main.ScreenToWorldPoint(touchPosition);
                Vector3 screenSpaceTouchPosOld = Camera.main.ScreenToWorldPoint(oldTouchPos);
                Vector3 deltaMovement = screenSpaceTouchPos - screenSpaceTouchPosOld;
				deltaMovement.y *= -1;
				avgDelta.Enqueue(deltaMovement);
				// Only the last three deltas are kept, so release speed reflects the end of the
				// swipe.
				while (avgDelta.Count > 3){
					avgDelta.Dequeue();
				}

                if (phase == TouchPhase.Moved)
                {
                    Vector3 delta = screenSpaceTouchPos - Camera.main.ScreenToWorldPoint(startTouchPosition);
                    delta *= moveSpeed;

                    if (inverse_x)
                        delta.x *= -1;

                    if (inverse_y == false)
                        delta.y *= -1;

					if (lock_x)
                        delta.x = 0;
					else if (lock_y)
                        delta.y = 0;

                    Vector3 newPos =  startPosition - delta;
                    transform.position = newPos;
                }
            }
            else if (phase == TouchPhase.Ended)                                     // apply forces on object
            {
				Vector2 d = Vector2.zero;
				// Vectors are read as Vector2, dropping z; x deltas of 0.3, 0.3 and 0.6 average to
				// 0.4.
				foreach(Vector2 c in avgDelta){
					d += c;
				}
				d.x /= avgDelta.Count;
				d.y /= avgDelta.Count;
				if (inverse_x)
                    d.x *= -1;
                if (inverse_y)
                    d.y *= -1;
					
				// Per-frame distance over frame time gives units per second: 0.4 over a 0.02 s
				// frame is 20, negated here to -20.
				velocity = (Vector3)(-d / Time.deltaTime);
				
				if (lock_x)
                    velocity.x = 0;
				else if (lock_y)
                    velocity.y = 0;
            }
            // Saved every frame with one touch so the next delta measures from here.
            oldTouchPos = touchPosition;
        }



        if (scrollLimitBottom != null)
        {
			// Once x plus areaWidth passes the limit, the object steps back at most one unit per
			// frame toward the limit minus areaWidth, keeping its z.
			if (transform.position.x+areaWidth>scrollLimitBottom.position.x){
				
					Vector3 target  = Vector3.MoveTowards(transform.position,scrollLimitBottom.position+new Vector3(-areaWidth,0,0), 1);
					target.z = transform.position.z;
					transform.position = target;
				
			}
        }

		
		if(velocity.magnitude > 0)
        {
			// A maxSpeedY of zero or less disables the cap, which bounds the whole speed, not only
			// y.
			if (maxSpeedY>0){
				if (velocity.magnitude > maxSpeedY){
					velocity = velocity.normalized * maxSpeedY;
				}
			}
			
			transform.position += velocity * Time.deltaTime;
            // Decay is per frame: at 0.9 a speed of 20 becomes 18, then 16.2, and snaps to zero
            // below 0.01.
            velocity *= deacceleration;
			if (velocity.magnitude<0.01){
				velocity = Vector3.zero;
			}
        }

    }

}
