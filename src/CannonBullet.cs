/*
 * Cannon bullet that moves horizontally at enemySpeed in mDirection, 1.1 units per second by
 * default. When the tile just ahead is solid or a slope, it deactivates with a particle effect,
 * plus a death sound within 15 units of the camera.
 */
using UnityEngine;

public class CannonBullet : BaseEnemy {

    public LevelCollisionData level;
    float mVelocity;
    public tk2dSprite sprite;
    public MySpriteAnimation animator;

    public int mDirection = 1;
    public float enemySpeed = 66.0f / 60.0f;

    Color32 destroyColor = new Color32( 255, 255, 255, 255 );

    // Use this for initialization
    void Start() {
        mRect = new Rect( 0.0f, 0.0f, 0.75f, 0.5f );
        mVelocity = enemySpeed;

        animator.AddAnimationClip( "walk", "cannonball", 5, 0.6f, true );
        animator.PlayAnimation( "walk", false );

        mState = EnemyState.WALK;

        UpdateFlip();
    }

    // Update is called once per frame
    void Update() {
        if ( mState == EnemyState.WALK ) {
            this.transform.localPosition += new Vector3( mVelocity * mDirection, 0.0f, 0.0f ) * DeltaTime.time;
            // Probes only 0.2 of the rect width ahead of the centre, 0.15 units for the 0.75-wide
            // rect. The bullet's edge is therefore already past the wall boundary when it pops.
            int xTile = (int)( transform.localPosition.x + mDirection * mRect.width * 0.2f );
            int yTile = (int)transform.localPosition.y;

            byte data = level.GetData( xTile, yTile );

            if ( data > 0 || CollidableNode.IsSlope( data ) ) {
                Kill();
            }
        }

        // Refreshes the rect every frame, in any state, so mRect follows the current position.
        GetRect();
    }

    public override Rect GetRect() {
        mRect.x = base.transform.position.x - mRect.width * 0.5f;
        mRect.y = base.transform.position.y - mRect.height * 0.5f;

        return mRect;
    }

    /// <summary>
    /// Public so the cannon can set facing when it builds its pool; direction 0 leaves FlipX
    /// unchanged.
    /// </summary>
    public void UpdateFlip() {
        if ( mDirection < 0 ) {
            sprite.FlipX = false;
        } else if ( mDirection > 0 ) {
            sprite.FlipX = true;
        }
    }

    public override void Kill() {
        ParticleManager.Die.DestroyEffect( transform.localPosition, destroyColor );

        Vector3 pos = Camera.main.transform.localPosition - transform.localPosition;
        float dist = pos.x * pos.x + pos.y * pos.y;
        if ( Mathf.Sqrt( dist ) < 15.0f ) {
            SoundManager.Ptr().EnemyDeathSound();
        }
        gameObject.SetActive( false );
    }
}
