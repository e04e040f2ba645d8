using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gate that drops by floorDistance when triggered, with sound and smoke half a second in.
/// </summary>
public class BossGate : MonoBehaviour {

    public int tilesHigh = 4;
    public float floorDistance;

    List<BaseAction> actions = new List<BaseAction>();
    Vector3 startPos;
    Transform bottomPart;
    float timer;
    bool animated = false;
	// Use this for initialization
	void Start () {
        startPos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
        BaseAction.UpdateActions( actions );

        // Effects fire once, 0.5 seconds after a move starts; Reset clears animated and the timer
        // so they can fire again.
        if ( !animated && actions.Count > 0 ) {
            timer += DeltaTime.time;
            if ( timer >= 0.5f ) {
                SoundManager.Ptr().BossDeath();
                // Smoke sits at the gate's landing spot, pushed back one unit in z.
                ParticleManager.Smoke.JumpEffect( startPos - new Vector3( 0.0f, floorDistance, 1.0f ), 0.0f );
                animated = true;
            }
        }
    }

    public void StartMove() {
        // Snaps to the start first so a repeated StartMove always travels the same distance.
        transform.position = startPos;
        actions.Add( new EaseSineOutAction( new ActionMoveTo( this.gameObject, startPos - new Vector3( 0.0f, floorDistance, 0.0f ), 0.75f ) ) );
    }

    public void Reset() {
        animated = false;
        timer = 0;
        actions.Clear();
        transform.position = startPos;
    }
}
