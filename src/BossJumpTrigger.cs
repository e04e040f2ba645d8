/*
 * One-shot trigger that makes the boss jump with jumpTime and startVelocity when the boss overlaps
 * its collider-sized rect, but only while the boss is running or wall-sliding.
 */
using UnityEngine;

public class BossJumpTrigger : MonoBehaviour {

    public float jumpTime = 1.0f;
    public float startVelocity = 9.3f;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        Vector2 size = GetComponent<BoxCollider2D>().size;
        Rect triggerRect = new Rect( transform.position.x - size.x * 0.5f, transform.position.y - size.y * 0.5f, size.x, size.y );
        BossStatus status = Boss.shared.GetStatus();

        // Checked first, so a boss that cannot jump yet leaves the trigger armed for a later
        // frame.
        if(!Boss.shared.CanJump()) {
            return;
        }

        if( status == BossStatus.WALLSLIDE || status == BossStatus.RUN ) {
            Rect bossRect = Boss.shared.GetRect();
            if (triggerRect.Overlaps( bossRect ) ) {
                Boss.shared.Jump( jumpTime, startVelocity );
                gameObject.SetActive( false );
            }
        }
    }
}
