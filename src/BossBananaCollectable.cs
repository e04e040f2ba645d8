/*
 * Pickup that, on Start, creates an inactive banana from bananaPrefab at its own position and
 * hands it the same level; collecting the pickup parents it to the player and shows that banana.
 */
using UnityEngine;

public class BossBananaCollectable : Powerup {

    public LevelCollisionData level;
    public GameObject bananaPrefab;

    GameObject spawn;

	// Use this for initialization
	void Start () {
        base.Start();
        CreateBanana();
	}

    public override void Collect( Transform playerTransform ) {
        mCollected = true;
        transform.parent = playerTransform;

        SpawnBanana();
    }

    void CreateBanana() {
        // Returns early if the banana already exists, so calling this again does not create a
        // second one.
        if(spawn != null) {
            return;
        }

        spawn = GameObject.Instantiate( bananaPrefab );
        BossBananaTrigger t = spawn.GetComponent<BossBananaTrigger>();
        t.level = level;
        spawn.transform.position = transform.position;
        spawn.SetActive( false );
    }

    void SpawnBanana() {
        spawn.SetActive( true );
    }
}
