/*
 * Ground-patrolling enemy that carries icecreams. It walks until a wall, ledge, slope or hazard
 * lies ahead, then pauses turnTime seconds to turn. On Kill it hides its body and shows the
 * icecreams, which eased moves fan out for dieTimer seconds; then each is collected for the player
 * and the crab deactivates. Reset restores the first recorded spot and direction and rebuilds the
 * used-up moves.
 */
using System.Collections.Generic;
using UnityEngine;


public class BoxCrab : BaseEnemy {

    public LevelCollisionData level;
    float mVelocity;
    public int mDirection = 1;
    public float enemySpeed = 1.16f;
    public float turnTime = 0.4f;
    public float turnTimer = 0.0f;
    public Animator crabAnimator;
    public List<Icecream> icecreams = new List<Icecream>();

    Color32 destroyColor = new Color32( 255, 255, 255, 255 );

    List<BaseAction> icecreamActions = new List<BaseAction>();
    float dieTimer = 0.5f;

    // Use this for initialization
    void Start() {
        mRect = new Rect( 0.0f, -0.2f, 1.41f, 1.0f );

        // Snaps to the ground, raised 0.2, before the first position is recorded, so Reset returns
        // to the snapped spot.
        transform.position = level.GetGroundPosition( this.transform.position ) + new Vector3( 0.0f, 0.2f, 0.0f );

        if ( !originalPositionSet ) {
            originalPositionSet = true;
            originalPosition = this.transform.position;
            originalDirection = mDirection;

            Debug.Log( gameObject.name + " OriginalDirection: " + originalDirection );
        }

        mVelocity = enemySpeed * mDirection;
        mState = EnemyState.IDLE;
        crabAnimator.Play( "idle" );
        UpdateFlip();

        CreateIcecreamActions();
    }

    protected override void Reset() {
        mState = EnemyState.IDLE;
        crabAnimator.Play( "idle" );
        crabAnimator.gameObject.SetActive( true );
        foreach ( Icecream icecream in icecreams ) {
            icecream.Reset();
            icecream.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
        }
        dieTimer = 0.5f;
        CreateIcecreamActions();

        transform.position = originalPosition;
        mDirection = originalDirection;
        UpdateFlip();
        mVelocity = enemySpeed * mDirection;
    }

    void CreateIcecreamActions() {
        icecreamActions.Clear();

        // Icecream 0 goes up-left and every later one goes up-right. With speed 2.4, angle
        // 1.8849558 gives a target near (-0.74, 2.28) and 1.2566371 gives one near (0.74, 2.28),
        // both at z -0.5.
        for ( int i = 0; i < icecreams.Count; ++i ) {
            float angle = 0;
            if ( i == 0 ) {
                angle = 1.8849558f;
            } else {
                angle = 1.2566371f;
            }

            float speed = 2.4f;

            // Uses dieTimer as the move duration, which is why Reset restores it to 0.5 before
            // calling this.
            ActionMoveTo mov = new ActionMoveTo( icecreams[i].gameObject, new Vector3( Mathf.Cos( angle ) * speed, Mathf.Sin( angle ) * speed, -0.5f ), dieTimer );
            EaseSineOutAction eased = new EaseSineOutAction( mov );
            icecreamActions.Add( eased );
        }
    }

    // Update is called once per frame
    void Update() {
        if ( mState == EnemyState.WALK ) {
            transform.position += new Vector3( mVelocity, 0.0f, 0.0f ) * DeltaTime.time;

            Vector2 nextPos = new Vector2();
            // Probes the tile half a rect width ahead and the tile below it. It turns on a solid
            // tile, a ledge (both 0), a slope at either height, or a hazard there.
            nextPos.x = transform.position.x + mDirection * mRect.width * 0.5f;
            nextPos.y = transform.position.y;

            int xTile = (int)nextPos.x;
            int yTile = (int)nextPos.y;

            byte data = level.GetData( xTile, yTile );
            byte dataBelow = level.GetData( xTile, yTile - 1 );

            if ( data > 0
                || ( data == 0 && dataBelow == 0 )
            || CollidableNode.IsSlope( data ) || CollidableNode.IsSlope( dataBelow ) || level.CheckHazards( nextPos, GetRect() ) ) {
                Turn();
            }
        } else if ( mState == EnemyState.TURN || mState == EnemyState.IDLE ) {
            // IDLE and TURN share this pause: after turnTime seconds the crab walks and UpdateFlip
            // restores the walking scale.
            turnTimer += DeltaTime.time;
            if ( turnTimer >= turnTime ) {
                crabAnimator.Play( "walk" );
                mState = EnemyState.WALK;
                turnTimer = 0.0f;
                UpdateFlip();
            }
        } else if ( mState == EnemyState.DIE ) {
            BaseAction.UpdateActions( icecreamActions );
            dieTimer -= DeltaTime.time;
            // Once the fan-out time runs out, each icecream is re-enabled and collected toward the
            // player before the crab disappears.
            if ( dieTimer < 0.0f ) {
                for ( int i = 0; i < icecreams.Count; ++i ) {
                    icecreams[i].enabled = true;
                    icecreams[i].Collect( Player.shared.transform );
                }

                gameObject.SetActive( false );
            }
        }
    }

    void Turn() {
        turnTimer = 0.0f;
        mDirection *= -1;
        mVelocity = enemySpeed * mDirection;
        mState = EnemyState.TURN;
        UpdateFlip();
        crabAnimator.Play( "turn" );

        // While turning, the body's x scale becomes -1.45 times the new direction, the opposite
        // sign of UpdateFlip's 1.6. The turn animation therefore plays mirrored until walking
        // resumes.
        Vector3 scale = crabAnimator.gameObject.transform.localScale;
        scale.x = mDirection * -1.45f;
        crabAnimator.gameObject.transform.localScale = scale;
    }

    public override Rect GetRect() {
        mRect.x = base.transform.position.x - mRect.width * 0.5f;
        mRect.y = base.transform.position.y - mRect.height * 0.5f;

        return mRect;
    }

    void UpdateFlip() {
        Vector3 scale = crabAnimator.gameObject.transform.localScale;
        scale.x = mDirection * 1.6f;
        crabAnimator.gameObject.transform.localScale = scale;
    }

    public override void Kill() {
        // Guarded so a second Kill during the death sequence does not replay effects or re-record
        // icecream positions.
        if ( mState != EnemyState.DIE ) {
            mState = EnemyState.DIE;

            // Each icecream records its current local position and is shown, with its component
            // disabled until the death timer expires in Update.
            for ( int i = 0; i < icecreams.Count; ++i ) {
                icecreams[i].SetOriginalPosition( icecreams[i].transform.localPosition );
                icecreams[i].gameObject.SetActive( true );
                icecreams[i].enabled = false;
            }
            
            ParticleManager.Die.DestroyEffect( transform.localPosition, destroyColor );
            SoundManager.Ptr().EnemyDeathSound();
            crabAnimator.gameObject.SetActive( false );
        }
    }
}
