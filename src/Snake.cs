/*
 * Patrolling snake enemy that walks along the ground between obstacles. Each cycle is a turnTime
 * pause (0.25 s) in IDLE or TURN, then walking at 2 units per second. When the front-edge tile
 * probe finds a wall, drop, slope or hazard, it flips direction and starts another pause. Reset
 * returns it to the spawn recorded on its first Start.
 */
using UnityEngine;

public class Snake : BaseEnemy 
{
	public float enemySpeed = 2;
	public int mDirection = 1;
	public float turnTimer;
	public float turnTime = 0.25f;
	
	private float mVelocity;

	private Color32 destroyColor = new Color32( 255, 255, 255, 255 );
	
	public LevelCollisionData level;
	public Animator snakeAnimator;
	
	// Use this for initialization
	void Start() 
	{
		mRect = new Rect( 0, 0, 1, 0.4f);
		// Centre is half the 0.4 height, 0.2, above the ground point.
		transform.position = level.GetGroundPosition( transform.position ) 
			+ new Vector3( 0, mRect.height * 0.5f, 0 );
		
		if( !originalPositionSet ) 
		{
			originalPositionSet = true;
			originalPosition = transform.position;
			originalDirection = mDirection;
		}
		
		mVelocity = enemySpeed * mDirection;
		snakeAnimator.Play( "idle" );
		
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
		snakeAnimator.Play( "idle" );
	}
	
	// Update is called once per frame
	void Update() 
	{
		if( mState == EnemyState.WALK ) 
		{
			// Movement scales by DeltaTime.time, so at speed 2 a 0.5 s frame moves 1 unit.
			transform.localPosition += new Vector3( mVelocity, 0, 0 ) * DeltaTime.time;
			
			//Front Feet
			Vector2 p = new Vector2();
			p.x = transform.position.x + mDirection * mRect.width * .5f;
			p.y = transform.position.y;
			
			// Casting to int truncates toward zero, so negative coordinates map to the column
			// nearer zero.
			int px = (int)(p.x);
			int py = (int)(p.y);
			
			byte tile = level.GetData( px, py );
			byte frontBelow = level.GetData( px, py - 1 );
			bool skewer = level.CheckHazards( p, GetRect() );
				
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
			// Any non-walking state counts the pause; reaching turnTime restarts the walk
			// animation and clears the timer.
			turnTimer += DeltaTime.time;
			
			if( turnTimer >= turnTime ) 
			{
				snakeAnimator.Play( "walk" );
				mState = EnemyState.WALK;
				turnTimer = 0;
				UpdateFlip();
			}
		}
		
		GetRect();
	}
	
	void Turn() 
	{
		turnTimer = 0;
		mDirection *= -1;
		mVelocity = enemySpeed * mDirection;
		mState = EnemyState.TURN;
		UpdateFlip();
		snakeAnimator.Play( "turn" );
		
		Vector3 scale = snakeAnimator.gameObject.transform.localScale;
		scale.x = mDirection * -1.5f;
		snakeAnimator.gameObject.transform.localScale = scale;
	}
	
	public override Rect GetRect()
	{
		mRect.x = transform.position.x - mRect.width * .5f;
		mRect.y = transform.position.y - mRect.height * .5f;
		return mRect;
	}
	
	void UpdateFlip()
	{
		Vector3 scale = snakeAnimator.gameObject.transform.localScale;
		scale.x = mDirection * 1.5f;
		snakeAnimator.gameObject.transform.localScale = scale;
	}
	
	public override void Kill() 
	{
		// The death effect uses the local position as its spawn point.
		ParticleManager.Die.DestroyEffect( transform.localPosition, destroyColor );
		SoundManager.Ptr().EnemyDeathSound();
		gameObject.SetActive(false);
	}
}
