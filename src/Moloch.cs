/*
 * Ground patrol enemy that snaps to the ground at start and remembers its first position and
 * direction for Reset. It then alternates between a timed pause and walking. While walking it
 * probes the tile at its front edge and the one below, and turns at walls, ledges, slopes or
 * hazards; Kill does nothing.
 */
using UnityEngine;

public class Moloch : BaseEnemy 
{
	public float enemySpeed = 1.4f;
	public int mDirection = 1;
	public float turnTimer;
	public float turnTime = 0.4f;
	
	private float mVelocity;
	public LevelCollisionData level;
	public Animator molochAnimator;
	
	// Use this for initialization
	void Start() 
	{
		mRect = new Rect( 0, 0, 1, 0.4f );
		// Lifts the centre by the full rect height above the ground point.
		transform.position = level.GetGroundPosition( transform.position ) 
			+ new Vector3( 0, mRect.height * 1.0f );
		
		// Only the first Start records the spawn, so re-enabling keeps the original.
		if( !originalPositionSet ) 
		{
			originalPositionSet = true;
			originalPosition = transform.position;
			originalDirection = mDirection;
		}
		
		mVelocity = enemySpeed * mDirection;
		molochAnimator.Play( "idle" );
		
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
		molochAnimator.Play( "idle" );
	}
	
	// Update is called once per frame
	void Update() 
	{
		if( mState == EnemyState.WALK ) 
		{
			transform.localPosition += new Vector3( mVelocity, 0, 0 ) * DeltaTime.time;
			
			//Front Feet
			Vector2 p = new Vector2();
			// Probe point is the leading edge, half the rect width ahead in the walking direction;
			// e.g. x 5.3 with direction -1 gives 4.8, tile column 4.
			p.x = transform.position.x + mDirection * mRect.width * .5f;
			p.y = transform.position.y;
			
			int px = (int)(p.x);
			int py = (int)(p.y);
			
			byte tile = level.GetData( px, py );
			byte frontBelow = level.GetData( px, py - 1 );
			bool skewer = level.CheckHazards( p, GetRect() ); 
			
			// Turns when the front tile is non-zero, when front and below are both empty (a
			// ledge), or on a slope or hazard.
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
				molochAnimator.Play( "walk" );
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
		molochAnimator.Play( "turn" );
		
		Vector3 scale = molochAnimator.gameObject.transform.localScale;
		scale.x = mDirection * -1.5f;
		molochAnimator.gameObject.transform.localScale = scale;
	}
	
	public override Rect GetRect()
	{
		mRect.x = transform.position.x - mRect.width * .5f;
		mRect.y = transform.position.y - mRect.height * .5f;
		return mRect;
	}
	
	void UpdateFlip()
	{
		Vector3 scale = molochAnimator.gameObject.transform.localScale;
		scale.x = mDirection * 1.5f;
		molochAnimator.gameObject.transform.localScale = scale;
	}
	
	public override void Kill() {}
}
