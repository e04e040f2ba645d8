/*
 * Ground patrol enemy. Start drops it onto the ground, saves its first position and direction, and
 * begins idle. Update waits turnTime (0.2 s) before walking, then probes the tiles at its front
 * edge each frame and turns back at walls, drops, slopes or hazards. Kill plays a particle burst
 * and sound and deactivates it; Reset restores the saved spawn.
 */
using UnityEngine;

public class Scorpion : BaseEnemy 
{
	public float enemySpeed = 1.6f;
	public int mDirection = 1;
	public float turnTimer;
	public float turnTime = 0.2f;
	
	private float mVelocity;

	private Color32 destroyColor = new Color32( 255, 255, 255, 255 );
	
	public LevelCollisionData level;
	public Animator scorpionAnimator;
	
	// Use this for initialization
	void Start() 
	{
		mRect = new Rect( 0, 0, 1, 0.4f);
		// Centre sits at 0.95 of the 0.4 height above ground, i.e. 0.38.
		transform.position = level.GetGroundPosition( transform.position ) 
			+ new Vector3( 0, mRect.height * 0.95f, 0 );
		
		// Recorded once only, so later Starts keep the first spawn.
		if( !originalPositionSet ) 
		{
			originalPositionSet = true;
			originalPosition = transform.position;
			originalDirection = mDirection;
		}
		
		mVelocity = enemySpeed * mDirection;
		scorpionAnimator.Play( "idle" );
		
		UpdateFlip();
		
		mState = EnemyState.IDLE;
	}
	
	protected override void Reset()
	{
		transform.position = originalPosition;
		mDirection = originalDirection;
		UpdateFlip();
		mVelocity = enemySpeed * mDirection;
		mState = EnemyState.IDLE;
		scorpionAnimator.Play( "idle" );
	}
	
	// Update is called once per frame
	void Update() 
	{
		if( mState == EnemyState.WALK ) 
		{
			transform.localPosition += new Vector3( mVelocity, 0, 0 ) * DeltaTime.time;
			
			//Front Feet
			Vector2 p = new Vector2();
			// Front-edge probe: with x 2.2 and direction 1, p.x is 2.7 and the column is 2.
			p.x = transform.position.x + mDirection * mRect.width * .5f;
			p.y = transform.position.y;
			
			int px = (int)(p.x);
			int py = (int)(p.y);
			
			byte tile = level.GetData( px, py );
			byte frontBelow = level.GetData( px, py - 1 );
			bool skewer = level.CheckHazards( p, GetRect() );  
			
			// A non-zero front tile blocks; a zero tile over a zero tile below is a drop.
			if( tile > 0 || ( tile == 0 && frontBelow == 0 )
				|| CollidableNode.IsSlope( tile )
				|| CollidableNode.IsSlope( frontBelow )
				|| skewer )
			{
				Turn();
			}
			
		} 
		else 
		{
			turnTimer += DeltaTime.time;
			
			if( turnTimer >= turnTime ) 
			{
				scorpionAnimator.Play( "walk" );
				mState = EnemyState.WALK;
				turnTimer = 0;
				UpdateFlip();
			}
		}
		
		GetRect();
	}
	
	/// <summary>
	/// Turning resets the timer and enters TURN, so the scorpion pauses turnTime before walking the
	/// new way.
	/// </summary>
	void Turn() 
	{
		turnTimer = 0;
		mDirection *= -1;
		mVelocity = enemySpeed * mDirection;
		mState = EnemyState.TURN;
		UpdateFlip();
		scorpionAnimator.Play( "turn" );
		
		Vector3 scale = scorpionAnimator.gameObject.transform.localScale;
		scale.x = mDirection * -1.5f;
		scorpionAnimator.gameObject.transform.localScale = scale;
	}
	
	public override Rect GetRect()
	{
		mRect.x = transform.position.x - mRect.width * .5f;
		mRect.y = transform.position.y - mRect.height * .5f;
		return mRect;
	}
	
	void UpdateFlip()
	{
		Vector3 scale = scorpionAnimator.gameObject.transform.localScale;
		scale.x = mDirection * 1.5f;
		scorpionAnimator.gameObject.transform.localScale = scale;
	}
	
	public override void Kill() 
	{
		ParticleManager.Die.DestroyEffect( transform.localPosition, destroyColor );
		SoundManager.Ptr().EnemyDeathSound();
		gameObject.SetActive(false);
	}
}
