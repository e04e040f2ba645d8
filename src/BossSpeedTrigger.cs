/*
 * One-shot trigger that sets the boss's speed to targetSpeed on the first frame the boss overlaps
 * a rect sized from its BoxCollider2D, then deactivates itself.
 */
using UnityEngine;

public class BossSpeedTrigger : MonoBehaviour {

    public float targetSpeed = 3.25f;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        Vector2 size = GetComponent<BoxCollider2D>().size;
        Rect triggerRect = new Rect( transform.position.x - size.x * 0.5f, transform.position.y - size.y * 0.5f, size.x, size.y );
        BossStatus status = Boss.shared.GetStatus();
        Rect bossRect = Boss.shared.GetRect();
        if( triggerRect.Overlaps( bossRect ) ) {
            Boss.shared.SetSpeed( targetSpeed );
            gameObject.SetActive(false);
        }
    }
}
