/*
 * Stationary, unkillable enemy that fires pooled bubbles on a timer. Start snaps it to the ground,
 * builds five inactive bubbles registered with RestoreManager, and subscribes to
 * HUDManager.OnReset. Update alternates between waiting throwDelay and a throw animation that
 * launches the next pooled bubble round-robin.
 */
using UnityEngine;


public class BubbleShooter : BaseEnemy {

    const int bubbleCount = 5;
    Bubble[] bubbles;
    int currentBubble = 0;
    public GameObject bubblePrefab;
    public LevelCollisionData level;
    public tk2dSprite sprite;
    public MySpriteAnimation animator;
    int mDirection = 1;

    float animationTime = 1.0f;
    float throwTimer = 0.0f;
    public float bubbleSpeed = 3.6f;
    public float throwDelay = 1.3f;
    bool isThrowing = false;

    // Use this for initialization
    void Start() {
        transform.position = level.GetGroundPosition2( this.transform.position ) + new Vector3( 0.0f, 0.35f, 0.0f );
        InitBubbles();

        mRect = new Rect( 0.0f, 0.0f, 1.0f, 1.0f );
        mRect.x = base.transform.position.x - mRect.width * 0.5f;
        mRect.y = base.transform.position.y - mRect.height * 0.5f;

        animator.AddAnimationClip( "idle", "bubble_spawn", 1, animationTime, false );
        animator.AddAnimationClip( "throw", "bubble_spawn", 7, animationTime, false );
        animator.PlayAnimation("idle", false );

        // Starting 0.1 short of throwDelay makes the first throw begin almost at once.
        throwTimer = throwDelay - 0.1f;

        HUDManager.OnReset += OnReset;
    }

    protected override void Reset() {
        InitBubbles();
        throwTimer = throwDelay - 0.1f;
        isThrowing = false;
        sprite.SetSprite( "bubble_spawn1" );
        animator.PlayAnimation( "idle", false );
    }

    void OnReset() {
        Reset();
    }

    void OnDestroy() {
        HUDManager.OnReset -= OnReset;
    }

    void InitBubbles() {
        currentBubble = 0;
        // An existing pool is only hidden and recentred, so resets do not instantiate more
        // bubbles.
        if ( bubbles != null && bubbles.Length > 0 ) {
            for ( int i = 0; i < bubbles.Length; ++i ) {
                bubbles[i].gameObject.SetActive( false );
                bubbles[i].transform.localPosition = Vector3.zero;
            }
        } else {
            bubbles = new Bubble[bubbleCount];
            for ( int i = 0; i < bubbleCount; ++i ) {
                GameObject obj = (GameObject)GameObject.Instantiate( bubblePrefab, Vector3.zero, Quaternion.identity );
                bubbles[i] = obj.GetComponent<Bubble>();
                bubbles[i].level = level;
                // Start runs later, when the bubble is first activated, so its copy of enemySpeed
                // into mVelocity keeps bubbleSpeed.
                bubbles[i].enemySpeed = bubbleSpeed;
                bubbles[i].SetSpeed( bubbleSpeed );
                RestoreManager.Ptr.enemies.Add( bubbles[i] );
                obj.SetActive( false );
            }
        }
    }

    Bubble GetBullet() {
        Bubble bubble = bubbles[currentBubble];
        ++currentBubble;
        // Wraps at five, so a sixth throw reuses the first bubble even if it is still flying.
        if ( currentBubble >= bubbleCount ) {
            currentBubble = 0;
        }

        return bubble;
    }

    // Update is called once per frame
    void Update() {
        throwTimer += DeltaTime.time;

        // throwTimer resets to 0 when a throw begins, so the bubble launches 0.8 seconds into the
        // one-second animation. The timer then restarts, and with the default 1.3 delay a throw
        // begins about every 2.1 seconds.
        if ( isThrowing && throwTimer >= animationTime * 0.8f ) {
            Bubble bullet = GetBullet();
            if ( bullet != null ) {
                // Places the bubble at the prefab's own local offset from the shooter's position.
                bullet.transform.localPosition = this.transform.position + bubblePrefab.transform.localPosition;
                bullet.gameObject.SetActive( true );
            }

            animator.StartAnimation( "idle" );
            throwTimer = 0.0f;
            isThrowing = false;
        } else if ( throwTimer >= throwDelay ) {
            throwTimer = 0.0f;
            isThrowing = true;
            animator.StartAnimation( "throw" );
        }
    }

    public override Rect GetRect() {
        return mRect;
    }

    public override void Kill() {
    }
}
