/*
 * Enemy that waits waitTime, then fires pooled bullets in mDirection on a cycle. Each cycle is 2.6
 * seconds idle, then a 1.6-second throw animation that releases the next bullet round-robin
 * partway through. It subscribes Reset to HUDManager.OnReset and writes into the level tiles it
 * sits on. Kill destroys it outright.
 */
using UnityEngine;


public class Cannon : BaseEnemy {

    public float waitTime;
    float startTimer = 0.0f;
    public int bulletCount = 5;
    CannonBullet[] bullets;
    int currentBullet = 0;
    public GameObject bulletPrefab;
    public LevelCollisionData level;
    public tk2dSprite sprite;
    public MySpriteAnimation animator;
    public int mDirection = 1;

    float throwTimer = 0.0f;
    bool isThrowing = false;
    bool anim_reset = false;

    bool endFrames = false;

    // Use this for initialization
    void Start() {
        HUDManager.OnReset += Reset;
        InitBullets();
        // Shifted down 0.1 before the rect and tile coordinates below are taken from the position.
        this.transform.localPosition -= new Vector3( 0.0f, 0.1f, 0.0f );

        mRect = new Rect( 0.0f, 0.0f, 1.0f, 1.0f );
        mRect.x = base.transform.position.x - mRect.width * 0.5f;
        mRect.y = base.transform.position.y - mRect.height * 0.5f;

        animator.AddAnimationClip( "throw", "cannon", 9, 1.6f, false );
        animator.AddAnimationClip( "idle", "cannon", 1, 1.6f, false );
        animator.PlayAnimation( "throw", false );

        // Starting past 2.6 makes the first throw begin on the first frame after waitTime.
        throwTimer = 3.2f;

        UpdateFlip();
        int xTile = (int)transform.position.x;
        int yTile = (int)transform.position.y;
        // Writes 2 into its own tile and the one to its left. Because it is above 0, the crab and
        // bullet tile checks in this code treat those cells as solid.
        level.SetData( xTile, yTile, 2 );
        level.SetData( xTile - 1, yTile, 2 );
    }

    void OnDestroy() {
        HUDManager.OnReset -= Reset;
    }

    /// <summary>
    /// Only direction 1 changes FlipX here; other values leave it as it was, unlike UpdateFlip.
    /// </summary>
    public void SetDirection( int dir ) {
        mDirection = dir;
        if ( mDirection == 1 ) {
            sprite.FlipX = true;
        }
    }

    protected override void Reset() {
        InitBullets();
        startTimer = 0.0f;
        throwTimer = 3.2f;
        isThrowing = false;
        anim_reset = false;
        endFrames = false;
        animator.PlayAnimation( "throw", false );
        sprite.SetSprite( "cannon1" );
    }

    void InitBullets() {
        currentBullet = 0;
        // An existing pool is only hidden and recentred. New bullets take the cannon's direction
        // when created, and each shot sets it again.
        if ( bullets != null && bullets.Length > 0 ) {
            for ( int i = 0; i < bullets.Length; ++i ) {
                bullets[i].gameObject.SetActive( false );
                bullets[i].transform.localPosition = Vector3.zero;
            }
        } else {
            bullets = new CannonBullet[bulletCount];
            for ( int i = 0; i < bulletCount; ++i ) {
                GameObject obj = (GameObject)GameObject.Instantiate( bulletPrefab,
                    Vector3.zero,
                    Quaternion.identity );
                bullets[i] = obj.GetComponent<CannonBullet>();
                bullets[i].mDirection = mDirection;
                bullets[i].level = level;
                bullets[i].UpdateFlip();
                RestoreManager.Ptr.enemies.Add( bullets[i] );
                obj.SetActive( false );
            }
        }
    }

    CannonBullet GetBullet() {
        CannonBullet bullet = bullets[currentBullet];
        ++currentBullet;
        if ( currentBullet >= bulletCount ) {
            currentBullet = 0;
        }

        return bullet;
    }

    // Update is called once per frame
    void Update() {
        // Nothing else runs until waitTime has elapsed; Reset sets startTimer back to 0 so the
        // delay applies again.
        if ( startTimer < waitTime ) {
            startTimer += DeltaTime.time;
            return;
        }

        throwTimer += DeltaTime.time;
        if ( isThrowing ) {
            // Fires once per throw at 1.04 seconds (0.65 of 1.6). endFrames then waits until 1.6
            // to return to idle and zero the timer, giving a full cycle of 2.6 idle plus 1.6
            // throwing.
            if ( !endFrames && throwTimer > (1.6 * 0.65) ) {
                CannonBullet bullet = GetBullet();
                if ( bullet != null ) {
                    Vector3 offset = bulletPrefab.transform.localPosition;
                    // The prefab offset is mirrored on x so the bullet spawns on the side the
                    // cannon faces.
                    offset.x *= mDirection;
                    bullet.transform.position = this.transform.localPosition + offset;
                    bullet.mDirection = mDirection;
                    bullet.gameObject.SetActive( true );

                    Vector3 pos = Camera.main.transform.localPosition - transform.localPosition;
                    float dist = pos.x * pos.x + pos.y * pos.y;
                    if ( Mathf.Sqrt( dist ) < 15.0f ) {
                        SoundManager.Ptr().CannonSound();
                    }
                }
                endFrames = true;
            } else if ( endFrames && throwTimer >= 1.6 ) {
                isThrowing = false;
                animator.PlayAnimation( "idle", false );
                endFrames = false;
                throwTimer = 0.0f;
            }
        } else if ( throwTimer >= 2.6f ) {
            endFrames = false;
            throwTimer = 0.0f;
            isThrowing = true;
            animator.StartAnimation( "throw" );
        }
    }

    public override Rect GetRect() {
        return mRect;
    }

    void UpdateFlip() {
        if ( mDirection < 0 ) {
            sprite.FlipX = false;
        } else if ( mDirection > 0 ) {
            sprite.FlipX = true;
        }
    }

    public override void Kill() {
        Particle.CreateExplosion( this.transform.position );

        GameObject.Destroy( this.gameObject );
    }
}
