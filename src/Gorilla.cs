/*
 * Stationary enemy that throws pooled barrels on a timer loop. Start hooks the HUD reset event and
 * builds a pool of barrelCount barrels, registering each with RestoreManager. Later InitBarrels
 * calls only hide and recentre them. Update alternates idle and throw phases and launches a barrel
 * from the animated barrel's position partway through each throw.
 */
using UnityEngine;

public class Gorilla : BaseEnemy 
{
	private Barrel[] barrels;
	private int	currentBarrel;
	public GameObject barrelPrefab;
	public int barrelCount = 5;
	public int mDirection = 1;
	public LevelCollisionData level;
	public Animator gorillaAnimator;
	public Transform animationBarrel;
	private float throwTimer;
	private bool isThrowing;
	private bool endFrames;
	
	private Color32 destroyColor = new Color32( 255, 255, 255, 255 );
	
	void Start() 
	{
		HUDManager.OnReset += Reset;
		mRect = new Rect(0, 0, 1, 1);
		InitBarrels();
		mRect.x = transform.position.x - mRect.width * .5f;
		mRect.y = transform.position.y - mRect.height * .5f;
		gorillaAnimator.Play( "idle" );
		// Starting at 3.2 exceeds the 2.6 idle threshold, so the first throw begins on the first
		// Update.
		throwTimer = 3.2f;
		UpdateFlip();
	}
	
	void OnDestroy()
	{
		HUDManager.OnReset -= Reset;
	}
	
	protected override void Reset()
	{
		InitBarrels();
		isThrowing = false;
		endFrames = false;
		gorillaAnimator.Play( "idle" );
		throwTimer = 3.2f;
	}
	
	public void SetDirection( int dir )
	{
		mDirection = dir;
		UpdateFlip();
	}
	
	void InitBarrels()
	{
		currentBarrel = 0;
		// An existing pool is reused, so barrel objects are created only once per gorilla.
		if( barrels != null && barrels.Length > 0 ) 
		{
			for( int i = 0; i < barrels.Length; ++i )
			{
				barrels[i].gameObject.SetActive(false);
				barrels[i].transform.localPosition = Vector3.zero;
			}
		}
		else
		{
			barrels = new Barrel[barrelCount];
			GameObject b;
			for( int i = 0; i < barrelCount; ++i ) 
			{
				b = (GameObject)Instantiate( barrelPrefab, Vector3.zero, Quaternion.identity );
				barrels[i] = b.GetComponent<Barrel>();
				barrels[i].SetDirection( mDirection );
				barrels[i].level = level;
				RestoreManager.Ptr.barrels.Add( barrels[i] );
				b.SetActive(false);
			}
		}

	}
	
	/// <summary>
	/// Returns null when the next slot's barrel is still active, so a throw skips spawning rather
	/// than reusing a live barrel; the cursor advances only on success.
	/// </summary>
	Barrel GetBarrel()
	{
		Barrel b = null;
		if( barrels[currentBarrel].gameObject.activeInHierarchy == false ) 
		{
			b = barrels[currentBarrel];
			++currentBarrel;
			if( currentBarrel >= barrelCount )
				currentBarrel = 0;
		}
		return b;
	}
	
	void Update() 
	{
		throwTimer += DeltaTime.time;
		
		// A throw lasts 1.6 s after it starts. The barrel is released once the timer passes 1.008
		// s, then idle resumes and the timer restarts, giving 2.6 s of idle between throws.
		if( isThrowing ) 
		{
			//End frames
			if( !endFrames && throwTimer > 1.008f ) 
			{
				endFrames = true;
				Barrel barrel = GetBarrel();
				if( barrel != null ) 
				{
					Vector3 offset = Vector3.zero;
					Transform barrelMesh = barrel.transform.GetChild( 0 );
					
					if( barrelMesh != null ) 
					{
						offset = barrelMesh.localPosition;
					}
					
					// Subtracting the child mesh offset lines the visible barrel up with the
					// animated one, before small fixed nudges and z set to 1.
					Vector3 pos = animationBarrel.position - offset;
					pos.z = 1f;
					pos.x -= 0.06f;
					pos.y += 0.09f;
					barrel.transform.position = pos;
					barrel.SetDirection( mDirection );
					barrel.UpdatePosition();
					barrel.gameObject.SetActive( true );
					animationBarrel.gameObject.SetActive( false );
				}
			}
			else if( endFrames && throwTimer >= 1.6f )
			{
				isThrowing = false;
				gorillaAnimator.Play( "idle" );
				throwTimer = 0;
				endFrames = false;
			}
		}
		else if( throwTimer >= 2.6f )
		{
			endFrames = false;
			throwTimer = 0;
			isThrowing = true;
			gorillaAnimator.Play( "throw" );
		}
	}
	
	public override Rect GetRect()
	{
		return mRect;
	}
	
	void UpdateFlip() 
	{
		Vector3 scale = gorillaAnimator.transform.localScale;
		scale.x = mDirection * -1.5f;
		gorillaAnimator.transform.localScale = scale;
	}
	
	public override void Kill() 
	{
		ParticleManager.Die.DestroyEffect( transform.localPosition, destroyColor );
		SoundManager.Ptr().EnemyDeathSound();
		gameObject.SetActive(false);
	}
}
