/*
 * Projectile that moves vertically at mVelocity in mDirection. It pops when the tile at its
 * leading edge is solid or a slope, unless that tile holds 80. Popping plays a droplet effect,
 * plus a sound when within 15 units of the camera, and deactivates the bubble.
 */
using UnityEngine;


public class Bubble : BaseEnemy {
    
    public LevelCollisionData level;
    float mVelocity;
    public tk2dSprite sprite;
    public MySpriteAnimation animator;

    public int mDirection = 1;
    public float enemySpeed = 3.6f;

    // Use this for initialization
    void Start() {
        mRect = new Rect( 0.0f, 0.0f, 0.9f, 0.6f );
        mVelocity = enemySpeed;

        animator.AddAnimationClip( "walk", "bubble", 7, 0.6f, true );
        animator.PlayAnimation( "walk", false );
        mState = EnemyState.WALK;
    }

    /// <summary>
    /// Sets mVelocity directly as well, because Update moves by mVelocity and Start copies
    /// enemySpeed into it only once.
    /// </summary>
    public void SetSpeed( float spd ) {
        enemySpeed = spd;
        mVelocity = spd;
    }

    // Update is called once per frame
    void Update() {
        if ( mState == EnemyState.WALK ) {
            this.transform.localPosition += new Vector3( 0.0f, mVelocity * mDirection, 0.0f ) * DeltaTime.time;
            int xTile = (int)( transform.position.x );
            // Leading edge: half the rect height above or below the centre, depending on
            // mDirection.
            int yTile = (int)( transform.position.y + mDirection * mRect.height * 0.5f );

            byte data = level.GetData( xTile, yTile );

            if ( data != 80 && ( data > 0 || CollidableNode.IsSlope( data ) ) ) {
                Debug.Log( "nextX: " + data );
                Kill();
            }
        }

        GetRect();
    }

    public override Rect GetRect() {
        mRect.x = base.transform.position.x - mRect.width * 0.5f;
        mRect.y = base.transform.position.y - mRect.height * 0.5f;

        return mRect;
    }

    public override void Kill() {
        // Distance to the camera uses x and y only, ignoring z.
        Vector3 pos = Camera.main.transform.localPosition - transform.localPosition;
        float dist = pos.x * pos.x + pos.y * pos.y;
        if ( Mathf.Sqrt( dist ) < 15.0f ) {
            SoundManager.Ptr().BubbleSound();
        }
        ParticleManager.Droplet.DropEffect( transform.position );
        gameObject.SetActive( false );
    }
}
