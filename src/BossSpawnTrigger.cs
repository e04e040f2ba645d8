/*
 * One-shot trigger: once the player comes within 1.5 units, it resets the boss and places it at
 * spawnPosition, or at this trigger when none is set. It then sets the boss's facing to direction
 * and deactivates.
 */
using UnityEngine;

public class BossSpawnTrigger : MonoBehaviour {

    public Transform spawnPosition;
    public int direction = 1;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        float dist = Vector3.Distance( this.transform.position, Player.shared.transform.position );

        if ( dist < 1.5f ) {
            Boss.shared.Reset();
            if ( spawnPosition != null ) {
                Boss.shared.transform.position = spawnPosition.position;
            } else {
                Boss.shared.transform.position = transform.position;
            }
            Boss.shared.mDirection = direction;
            gameObject.SetActive( false );
        }
    }
}
