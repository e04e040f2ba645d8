/*
 * Saw enemy that runs back and forth along a tile surface on one of four sides. Start snaps it to
 * the surface chosen by axis, rotates it, and swaps the rect's sides for wall axes. Update moves
 * it along x for TOP and BOTTOM, or along y for RIGHT and LEFT, and reverses on probing the tiles
 * ahead, never pausing.
 */
using UnityEngine;

public enum SawAxis 
{
	TOP,
	BOTTOM,
	RIGHT,
	LEFT
}

public class Saw : BaseEnemy 
{
	public SawAxis axis = SawAxis.TOP;
	public float enemySpeed = 1.1f;
	public int mDirection = 1;
	
	private float mVelocity;
	
	public LevelCollisionData level;
	public tk2dSprite sprite;
	public MySpriteAnimation animator;
	
	void Start() 
	{
		mRect = new Rect(0, 0, 1, 0.8f);
		
		if( axis == SawAxis.TOP ) 
		{
			transform.position = level.GetGroundPosition( transform.position ) + new Vector3(0, -0.2f, 0);
			transform.localRotation = Quaternion.Euler(0, 0, 0);
		} 
		else if( axis == SawAxis.BOTTOM ) 
		{
			transform.position = level.GetGroundPositionWithDirection( transform.position, new Vector3(0, 1, 0), 5 );
			transform.position += new Vector3(0, 0.05f, 0);
			transform.localRotation = Quaternion.Euler(0, 0, 180.0f);
		}
		else if( axis == SawAxis.RIGHT ) 
		{
			// Wall-mounted saws swap to a 0.8 wide by 1 tall box.
			float h = mRect.height;
			mRect.height = mRect.width;
			mRect.width = h;
			transform.position = level.GetGroundPositionWithDirection( transform.position, new Vector3(-1, 0, 0), 5 );
			transform.position += new Vector3(0.7f, 0, 0);
			transform.localRotation = Quaternion.Euler(0, 0, -90);
		} 
		else if( axis == SawAxis.LEFT ) 
		{
			float h = mRect.height;
			mRect.height = mRect.width;
			mRect.width = h;
			transform.position = level.GetGroundPositionWithDirection( transform.position, new Vector3(1, 0, 0), 5 );
			transform.position += new Vector3(0.3f, 0, 0);
			transform.localRotation = Quaternion.Euler(0, 0, 90);
		}
		
		if( !originalPositionSet ) 
		{
			originalPositionSet = true;
			originalPosition = transform.position;
			originalDirection = mDirection;
		}
		
		mVelocity = enemySpeed * mDirection;
		
		animator.AddAnimationClip( "walk", "saw", 3, 0.1f, true );
		animator.PlayAnimation( "walk", false );
		
		mState = EnemyState.WALK;
	}
	
	protected override void Reset() 
	{
		mState = EnemyState.WALK;
		transform.position = originalPosition;
		mDirection = originalDirection;
		mVelocity = enemySpeed * mDirection;
	}
	
	void Update() 
	{
		if( mState == EnemyState.WALK ) 
		{
			if( axis == SawAxis.TOP || axis == SawAxis.BOTTOM ) 
			{
				transform.localPosition += new Vector3( mVelocity, 0, 0 ) * DeltaTime.time;
				
				// Probe column is half the width plus 0.25 ahead: x 3.0 with direction 1 gives
				// 3.75, column 3; the row uses +0.5 on top and -0.25 under a ceiling.
				int posX = (int)(transform.localPosition.x + mDirection * mRect.width * .5f + 0.25f * mDirection);
				int posY = (int)(transform.localPosition.y + (axis == SawAxis.BOTTOM ? -0.25f : 0.5f));
				
				//Turn on edges
				int below = -1;
				// The support tile is below for a top saw and above for a ceiling saw.
				if( axis == SawAxis.BOTTOM ) 
					below = 1;
				
				byte tile = level.GetData( posX, posY );
				byte tileBelow = level.GetData( posX, posY + below );
				
				// Reverses at solid tiles, ledge gaps or slopes ahead.
				if( tile > 0 || ( tile == 0 && tileBelow == 0 )
					|| CollidableNode.IsSlope( tile )
					|| CollidableNode.IsSlope( tileBelow ) ) 
				{
					Turn();
				}
			}
			else if( axis == SawAxis.RIGHT || axis == SawAxis.LEFT )
			{
				transform.localPosition += new Vector3( 0, mVelocity, 0 ) * DeltaTime.time;
				
				int posX = (int)(transform.localPosition.x);
				// With the swapped height of 1, y 2.0 and direction -1 give 2.0 - 0.5 - 0.25 =
				// 1.25, row 1.
				int posY = (int)(transform.localPosition.y + mDirection * mRect.height * .5f + 0.25f * mDirection);
				
				// The tile beside the one ahead is to the right for a RIGHT saw and to the left
				// for a LEFT saw.
				int right = -1;
				if( axis == SawAxis.RIGHT )
					right = 1;
				
				byte tile = level.GetData( posX, posY );
				byte tileRight = level.GetData( posX + right, posY );
			
				// Here the tile ahead must be solid ground; the saw reverses if it is empty or
				// sloped, or if the side tile is solid.
				if( tile == 0 || CollidableNode.IsSlope( tile ) || tileRight > 0 ) 
				{
					Turn();
				}
			}
		} 
		
		GetRect();
	}
	
	void Turn() 
	{
		mDirection *= -1;
		mVelocity = enemySpeed * mDirection;
	}
	
	public override Rect GetRect()
	{
		mRect.x = transform.position.x - mRect.width * .5f;
		mRect.y = transform.position.y - mRect.height * .5f;
		return mRect;
	}
	
	void UpdateFlip()
	{
		if( mDirection > 0 )
			sprite.FlipX = false;
		else if( mDirection < 0 )
			sprite.FlipX = true;
	}
	
	public override void Kill() {}
}
