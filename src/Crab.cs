/*
 * Ground enemy that patrols left and right. Start snaps it to the ground and records the first
 * spawn position and direction. Update walks until a wall, ledge or slope lies ahead, then pauses
 * turnTime seconds in a turn. Kill plays effects and deactivates it, and Reset returns it to the
 * recorded spot in the idle pause.
 */
using UnityEngine;


public class Crab : BaseEnemy {

    public LevelCollisionData level;
    float mVelocity;
    public int mDirection = 1;
    public float enemySpeed = 1.16f;
    public float turnTime = 0.4f;
    public float turnTimer = 0.0f;
    public Animator crabAnimator;

    Color32 destroyColor = new Color32( 255, 255, 255, 255 );

    // Use this for initialization
    void Start() {
        // Only width and height are kept; GetRect rewrites the origin from the transform.
        mRect = new Rect( 0.0f, 0.0f, 1.41f, 0.5f );

        transform.position = level.GetGroundPosition( this.transform.position ) + new Vector3( 0.0f, 0.2f, 0.0f );

        if ( !originalPositionSet ) {
            originalPositionSet = true;
            originalPosition = this.transform.position;
            originalDirection = mDirection;
        }

        mVelocity = enemySpeed * mDirection;
        crabAnimator.Play( "idle" );
        mState = EnemyState.IDLE;
        UpdateFlip();
    }

    protected override void Reset() {
        transform.position = originalPosition;
        mState = EnemyState.WALK;

        mDirection = originalDirection;
        UpdateFlip();
        mVelocity = enemySpeed * mDirection;
        // Ends in IDLE, so Update runs the pause branch before walking resumes.
        mState = EnemyState.IDLE;
        crabAnimator.Play( "idle" );
    }

    // Update is called once per frame
    void Update() {
        if ( mState == EnemyState.WALK ) {
            this.transform.localPosition += new Vector3( mVelocity, 0.0f, 0.0f ) * DeltaTime.time;
            // Probes half the rect width ahead, and the tile below it to spot a ledge. For
            // example, facing right at x 4.8 gives (int)(4.8 + 0.705) = tile 5.
            int xTile = (int)( transform.localPosition.x + mDirection * mRect.width * 0.5f );
            int yTile = (int)transform.localPosition.y;

            byte data = level.GetData( xTile, yTile );
            byte dataBelow = level.GetData( xTile, yTile - 1 );

            if ( data > 0
                || ( data == 0 && dataBelow == 0 )
                || CollidableNode.IsSlope( data ) || CollidableNode.IsSlope( dataBelow ) ) {
                Turn();
            }
        } else {
            // Any state other than WALK counts up to turnTime, then starts walking with the
            // walking flip restored.
            turnTimer += DeltaTime.time;
            if ( turnTimer >= turnTime ) {
                crabAnimator.Play( "walk" );
                mState = EnemyState.WALK;
                turnTimer = 0.0f;
                UpdateFlip();
            }
        }

        GetRect();
    }

    void Turn() {
        turnTimer = 0.0f;
        mDirection *= -1;
        mVelocity = enemySpeed * mDirection;
        mState = EnemyState.TURN;
        UpdateFlip();
        crabAnimator.Play( "turn" );

        // Overrides the scale UpdateFlip just set with -1.45 per direction, mirroring the body for
        // the turn animation until walking resumes.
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
        SoundManager.Ptr().EnemyDeathSound();
        ParticleManager.Die.DestroyEffect( transform.localPosition, destroyColor );

        gameObject.SetActive( false );
    }
}
