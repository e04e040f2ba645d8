/*
 * One-shot trigger with a rect sized from its BoxCollider2D and centred on its position; once the
 * boss overlaps it, it deactivates and calls CreateWall with the linked gate.
 */
using UnityEngine;

public class BossGateTrigger : MonoBehaviour {

    public BossGate gate;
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
            gameObject.SetActive( false );
            Boss.shared.CreateWall( gate );
        }
    }
}
