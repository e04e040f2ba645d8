/*
 * Larger patrolling enemy with the same walk, probe and turn cycle as the other ground enemies,
 * but with a 1.41 by 0.5 box and a z of 1. Start subscribes its own Reset to the HUD reset event,
 * and OnDestroy unsubscribes it. Update also has a DIE branch that counts down a 0.3 s timer.
 */
using UnityEngine;

public class Walrus : BaseEnemy 
{
	public float enemySpeed = 1.1f;
	public int mDirection = 1;
	public float turnTimer;
	public float turnTime = 0.4f;
	
	private float mVelocity;
	public LevelCollisionData level;
	public Animator walrusAnimator;
	
	private float scaleX = 1.0f;
	private float scaleY = 1.0f;
	
	private Color32 destroyColor = new Color32( 255, 255, 255, 255 );
	
	private Color32 dieColor = new Color32( 255, 255, 255, 255 );
	
	private Timer deathTimer = new Timer( 0.3f );
	
	private bool showExplosion = true;
	
	// Use this for initialization
	void Start() 
	{
		mRect = new Rect( 0, 0, 1.41f, 0.5f);
		// Lifts the centre by 0.6 of 0.5, i.e. 0.3, and places it at z 1.
		transform.position = level.GetGroundPosition( transform.position ) 
			+ new Vector3( 0, mRect.height * 0.6f, 1 );
		
		if( !originalPositionSet ) 
		{
			originalPositionSet = true;
			originalPosition = transform.position;
			originalDirection = mDirection;
		}
		
		mVelocity = enemySpeed * mDirection;
		walrusAnimator.Play( "idle" );
		
		UpdateFlip();
		
		HUDManager.OnReset += Reset;
	}
	
	void OnDestroy()
	{
		HUDManager.OnReset -= Reset;
	}
	
	protected override void Reset()
	{
		transform.position = originalPosition;
		// Reset sets IDLE so the walrus waits turnTime before walking again.
		mState = EnemyState.IDLE;
		mDirection = originalDirection;
		UpdateFlip();
		mVelocity = enemySpeed * mDirection;
		walrusAnimator.Play( "idle" );
	}
	
	// Update is called once per frame
	void Update() 
	{
		if( mState == EnemyState.WALK ) 
		{
			transform.localPosition += new Vector3( mVelocity, 0, 0 ) * DeltaTime.time;
			
			//Front Feet
			Vector2 p = new Vector2( transform.localPosition.x + mDirection * mRect.width * 0.5f,
				transform.localPosition.y );
			
			// The probe uses local rather than world position, half of the 1.41 width ahead: x 4.0
			// with direction 1 gives 4.705, column 4.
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
		else if( mState == EnemyState.TURN || mState == EnemyState.IDLE )
		{
			turnTimer += DeltaTime.time;
			
			if( turnTimer >= turnTime ) 
			{
				walrusAnimator.Play( "walk" );
				mState = EnemyState.WALK;
				turnTimer = 0;
				UpdateFlip();
			}
		}
		else if( mState == EnemyState.DIE )
		{
			// deathTimer.Update is given the frame time; when it returns true the walrus drops
			// back to IDLE and hides.
			if( deathTimer.Update( DeltaTime.time ) ) 
			{
				mState = EnemyState.IDLE;
				gameObject.SetActive(false);
			}
		}
	}
	
	void Turn() 
	{
		turnTimer = 0;
		mDirection *= -1;
		mVelocity = enemySpeed * mDirection;
		mState = EnemyState.TURN;
		UpdateFlip();
		walrusAnimator.Play( "turn" );
		
		Vector3 scale = walrusAnimator.gameObject.transform.localScale;
		scale.x = mDirection * -1.6f;
		walrusAnimator.gameObject.transform.localScale = scale;
	}
	
	public override Rect GetRect()
	{
		mRect.x = transform.position.x - mRect.width * .5f;
		mRect.y = transform.position.y - mRect.height * .5f;
		return mRect;
	}
	
	/// <summary>
	/// Mirrors with a 1.6 factor: direction -1 gives an x scale of -1.6.
	/// </summary>
	void UpdateFlip()
	{
		Vector3 scale = walrusAnimator.gameObject.transform.localScale;
		scale.x = mDirection * 1.6f;
		walrusAnimator.gameObject.transform.localScale = scale;
	}
	
	public override void Kill() 
	{
		ParticleManager.Die.DestroyEffect( transform.localPosition, destroyColor );
		SoundManager.Ptr().EnemyDeathSound();
		mState = EnemyState.DIE;
		gameObject.SetActive(false);
	}
}
