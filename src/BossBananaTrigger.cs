/*
 * Banana hazard that fades in, falls under clamped gravity with tile collision, and makes the boss
 * slip the first time their rects overlap. After that it fades out and deactivates itself. A
 * static list records each instance that has run Start, so ResetAllBananas can stop their actions
 * and hide them together.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossBananaTrigger : CollidableNode {

    public tk2dSprite bananaSprite;
    private List<BaseAction> actions = new List<BaseAction>();
    bool done = false;
    public static List<BossBananaTrigger> allBananas = new List<BossBananaTrigger>();

	// Use this for initialization
	void Start () {

        // Starts fully transparent so the fade action added next can bring it in.
        Color tempColor = bananaSprite.color;
        tempColor.a = 0.0f;
        bananaSprite.color = tempColor;

        actions.Add( new ActionFadeTo( this.gameObject, 1.0f, 0.2f ) );

        mSize = new Vector2( 30.0f, 30.0f );
        mSizeFloat = mSize / intScale;
        mPosition = this.transform.localPosition;

        // The check keeps a repeated Start from registering the same banana twice.
        if(!allBananas.Contains(this) ) {
            allBananas.Add( this );
        }
    }

    // Update is called once per frame
    void Update () {
        BaseAction.UpdateActions( actions );

        // done latches after the first boss hit, so Slip fires at most once per banana. Physics
        // stops while the fade-out sequence keeps running through UpdateActions.
        if ( !done ) {
            Gravity();
            LimitVelocity();
            CheckCollision();

            if ( Boss.shared.GetRect().Overlaps( GetRect() ) ) {
                Boss.shared.Slip();
                ActionSequence seq = new ActionSequence();
                seq.AddAction( new ActionFadeTo( this.gameObject, 0.0f, 0.5f ) );
                seq.AddAction( new ActionSetActive( this.gameObject, false ) );
                actions.Add( seq );

                done = true;
            }
        }
    }

    void Gravity() {
        mVelocity.y += -46.66f * DeltaTime.time;
    }

    void LimitVelocity() {
        mVelocity.x = Mathf.Clamp( mVelocity.x, -5.0f, 5.0f );
        mVelocity.y = Mathf.Clamp( mVelocity.y, -8.33f, 8.33f );
    }

    public static void ResetAllBananas() {
        for(int i = allBananas.Count - 1; i >= 0; --i) {
            if(allBananas[i] == null || allBananas[i].gameObject == null ) {
                allBananas.RemoveAt( i );
            } else {
                allBananas[i].actions.Clear();
                allBananas[i].gameObject.SetActive( false );
            }
        }

        allBananas.Clear();
    }
}
