/*
 * Runs the player character as a per-frame state machine over PlayerState. Update reads input,
 * applies jump control, acceleration, gravity and a speed clamp to mVelocity, and then lets the
 * base class resolve tile collisions. The collision callbacks (OnXCollide, OnYCollide, OnSlope)
 * move the state between grounded, wall slide, bounce, recover and fall. After that, Update checks
 * for falling out of the level and for hazards, eases the body tilt and spawns smoke. Powerups are
 * static fields shared with other code. Dying first uses up invincibility, then a life. Start must
 * run before Reset or RestoreToCheckpoint, because it creates the timers and the skin animator
 * they use.
 */
using UnityEngine;
using System;

/// <summary>
/// IDLE waits for a start or jump input. DEAD, FINISHED and JUMPTOGOAL make Update return before
/// any physics runs. RECOVER always follows landing from BOUNCE.
/// </summary>
public enum PlayerState { IDLE, RUNNING, WALL_SLIDE, JUMPING, FALL, GROUNDED, BOUNCE, RECOVER, JUMPTOGOAL, FINISHED, DEAD };

public class Player : CollidableNode       {

	/// <summary>
	/// Set in Start and cleared in OnDestroy only while it still points to this instance.
	/// RemovePowerups reads the direction through it.
	/// </summary>
	public static Player shared = null; 

	/* CONSTANTS */
	 const float JumpVelocity = 9.33f;
	 /// <summary>
	 /// Extra upward acceleration per second, added while the jump input is held and the player is
	 /// rising. It is scaled by mJumpTimer.ProgressInvert(), and JumpTime is that timer's length in
	 /// seconds.
	 /// </summary>
	 const float JumpAdd = 38.33f;
	 const float JumpTime = 1.7f;

	 const float NormalGravity = -46.66f;
	 /// <summary>
	 /// Far weaker than NormalGravity, so a wall slide descends slowly; LimitVelocity caps both at
	 /// MaxSpeedY.
	 /// </summary>
	 const float WallSlideGravity = -3.266f;

	 /// <summary>
	 /// Base horizontal speed cap. LimitVelocity raises it for each stacked speed powerup, and
	 /// Bounce and wall jumps set x velocity to it directly.
	 /// </summary>
	 const float MaxSpeed = 3.66f;
	 const float Acceleration = 13.33f;
	
	 const float MaxSpeedY = 16.66f;
	 /// <summary>
	 /// Length of the RECOVER state after a bounce landing. OnSlope also uses it as a factor on the
	 /// slope angle.
	 /// </summary>
	 const float RecoverTime = 0.4f;

	/// <summary>
	/// Target tilt. Update zeroes it before each collision pass, OnSlope sets it, and mAngle lerps
	/// toward it.
	/// </summary>
	float mAngleTo;
	float mAngle;
	public int maxLives = 3;
	public Animator penguinAnimator;
	public Transform penguinRoot;
	public Transform icecreamParent;
	public Material penguinMaterial;

	 /// <summary>
	 /// Set by StartRun and consumed by UpdateIdle to leave IDLE.
	 /// </summary>
	 bool mStart = false;

	 /// <summary>
	 /// Jumps used since the last landing or wall grab. Fall counts walking off an edge as one, so
	 /// a double jump allows exactly one air jump.
	 /// </summary>
	 int mJumpCount = 0;
	 /// <summary>
	 /// mJump stays true while the input is held. mJumpDelay blocks a new jump until release, when
	 /// EndJump clears both, so holding the input never chains jumps.
	 /// </summary>
	 bool mJump = false;
	 bool mJumpDelay = false;

	 /// <summary>
	 /// mGroundCheck is set by SetGrounded during this frame's collision pass. mGroundCount counts
	 /// frames without ground, and Fall needs three.
	 /// </summary>
	 bool mGroundCheck = false;
	 int mGroundCount = 0;

	 /// <summary>
	 /// mDir is the current facing and run direction. mDirTo is the wanted direction set by Turn. A
	 /// wall slide flips mDir but leaves mDirTo, and RestoreDirection copies mDirTo back on
	 /// landing.
	 /// </summary>
	 float mDir = 1f;
	 float mDirTo = 1f;
	 int mLives = 3;

	 PlayerState mState;
	public bool hitCheckpoint;

	public void ResetLives()
	{
		this.mLives = maxLives;
	}
	

	public float mCollisionRadius = 0.55f;

	/// <summary>
	/// Static powerup state, reset in Start. SpeedAdd counts stacked speed pickups rather than
	/// acting as a flag.
	/// </summary>
	public static bool DoubleJump = false;
	public static int SpeedAdd = 0;
	public static bool Invincibility = false;

	 Vector3 goalPosition = Vector3.zero;
	 Vector3 goalWorldPosition = Vector3.zero;

	Timer mJumpTimer;
	Timer mRecoveryTimer;
	Timer mParticleTimer;

	public Transform mask;

	/// <summary>
	/// Seconds of blinking grace after invincibility absorbs a death; Die returns early while it is
	/// positive.
	/// </summary>
	float invincibilityTimer = 0;
	
	public GameObject trail;		

	public HUDManager hudManager;
	
	 void Start()
	{
		GA.API.Design.NewEvent("PlayerProgress:LevelStarted"+LevelManager.currentLevel);
		ResetLives();
		DoubleJump = false;
		SpeedAdd = 0;
		Invincibility = false;

		shared = this;

		// mSizeFloat is the pixel size divided by the base class's intScale, and it drives the
		// particle offsets.
		mSize = new Vector2 (20f, 36f);
		mSizeFloat = mSize / intScale;

		// LoadSprite must come before anything that plays animations or scales penguinAnimator,
		// since it replaces that reference.
		LoadSprite ();
		InitMask();

		// Places the player on the ground below the restore point, and takes the facing from
		// RestoreManager's start direction.
		transform.localPosition = level.GetGroundPosition(RestoreManager.Ptr.GetRestorePosition());
		mPosition = transform.localPosition;
		mDir = mDirTo = RestoreManager.Ptr.startDirection;

		mJumpTimer = new Timer(JumpTime);
		mRecoveryTimer = new Timer(RecoverTime);
		mParticleTimer = new Timer(0.1f);



		RestoreDirection();
		
		Icecream.ResetIcecreams();
		Icecream.UpdateUILabel();

		Key.SessionCollected = false;
		Key.Secured = false;

		penguinAnimator.Play ("idleAnim");

		penguinMaterial.color = Color.white;
	}
	void OnDestroy()
	{
		// The guard keeps a newer player that already registered itself from being cleared.
		if(Player.shared == this)
		{
			Player.shared = null;
		}
	}

	/// <summary>
	/// Any other type, such as XRAY, only shows its HUD indicator.
	/// </summary>
	public void ActivatePowerup (PowerupType type) {
		switch (type) {
		case PowerupType.DOUBLEJUMP:
			DoubleJump = true;
			break;
		case PowerupType.SPEED:
			this.AddSpeedPowerup();
			break;
		case PowerupType.INVINCIBILITY:
			Invincibility = true;
			break;
		}
		this.hudManager.ActivatePowerupIndicator(type);
	}

	 /// <summary>
	 /// Spawns the flying icon for a lost powerup, 0.5 above the player and 1 lower in z, and
	 /// returns it so the caller can throw it.
	 /// </summary>
	 GameObject RemovePowerupEffect (PowerupType type) {
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/PowerupRemove"));
		Vector3 position = gameObject.transform.position + new Vector3(0, 0.5f, 0);
		position.z = gameObject.transform.position.z - 1f;
		obj.transform.position = position;
		tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
		switch (type) {
		case PowerupType.DOUBLEJUMP:
			sprite.spriteId = sprite.GetSpriteIdByName("powup_doublejump");
			break;
		case PowerupType.INVINCIBILITY:
			sprite.spriteId = sprite.GetSpriteIdByName("powup_doublejump");
			break;
		case PowerupType.SPEED:
			sprite.spriteId = sprite.GetSpriteIdByName("powup_speed");
			break;
		case PowerupType.XRAY:
			sprite.spriteId = sprite.GetSpriteIdByName("powup_doublejump");
			break;

		}
		return obj;
	}

	public void RemovePowerups () {
		// Returns without a sound when neither double jump nor speed is active. Invincibility is
		// not touched here.
		if (!DoubleJump && Player.SpeedAdd == 0) {
			return;
		}

		SoundManager.Ptr().PowerupDisableSound ();
		if (DoubleJump) {
			DoubleJump = false;
			PowerupRemove removeEffect = this.RemovePowerupEffect(PowerupType.DOUBLEJUMP).GetComponent<PowerupRemove>();
			Vector2 forceToApply = new Vector2();
			// Throws the icon opposite the wanted direction. The speed icon below gets a stronger
			// throw.
			forceToApply.x = UnityEngine.Random.Range(0.5f, 1.5f) * -Player.shared.GetDirection();
			forceToApply.y = UnityEngine.Random.Range(6, 8);
			removeEffect.AddForce(forceToApply);
			this.hudManager.HidePowerupIndicator(PowerupType.DOUBLEJUMP);
		}
		if (Player.SpeedAdd > 0) {
			Player.SpeedAdd = 0;
			PowerupRemove removeEffect = this.RemovePowerupEffect(PowerupType.SPEED).GetComponent<PowerupRemove>();
			Vector2 forceToApply = new Vector2();
			forceToApply.x = UnityEngine.Random.Range(2f, 3f) * -Player.shared.GetDirection();
			forceToApply.y = UnityEngine.Random.Range(9, 11);
			removeEffect.AddForce(forceToApply);
			this.hudManager.HidePowerupIndicator(PowerupType.SPEED);
		}
		if (trail != null) trail.SetActive (false);
	}
	
	 void InitMask(){
		mask.localPosition = new Vector3 (0.16666667f, 0.498f, 0.3f);
		mask.localRotation = Quaternion.Euler (new Vector3 (180, 0, 0));
		
		mask.localScale = new Vector3 (4, 4, 1);
	}
	
	/// <summary>
	/// Each pickup stacks one more step of top speed in LimitVelocity, and the trail shows while
	/// any stack is active.
	/// </summary>
	public void AddSpeedPowerup(){
		SpeedAdd ++;
		if(!trail.activeInHierarchy)
		trail.SetActive(true);
	}
	
	public void RestoreToCheckpoint()
	{
		RestoreManager.Ptr.RestoreToLastCheckpoint();

		// Keeps the current z, so only x and y jump to the checkpoint's ground position.
		Vector3 pos = level.GetGroundPosition(RestoreManager.Ptr.GetRestorePosition());
		pos.z = this.mPosition.z;
		mPosition = transform.localPosition = pos;

		Reset();
	}

	/// <summary>
	/// Returns to IDLE so Update waits for input again. The facing comes from the checkpoint
	/// direction once hitCheckpoint is set, or from the start direction otherwise.
	/// </summary>
	public void Reset()
	{
		mVelocity = Vector3.zero;

		this.penguinAnimator.gameObject.SetActive (true);
		penguinAnimator.Play ("idleAnim");

		mState = PlayerState.IDLE;
		mJumpTimer.Reset();
		mRecoveryTimer.Reset();
		mParticleTimer.Reset();
		mJump = false;
		mStart = false;
		mCanLand = true;

		if(!hitCheckpoint) mDir = mDirTo = RestoreManager.Ptr.startDirection;
		else mDir = mDirTo = RestoreManager.Ptr.checkpointDirection;
		RestoreDirection();

		penguinMaterial.color = Color.white;

		this.mAngle =0;
		this.mAngleTo=0;
		this.penguinRoot.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, -mAngle));
	}

	public Vector2 GetCenter()
	{
		// Used as the centre for hazard checks, effects and PlayerMask sampling.
		return new Vector2(mPosition.x + 0.1666f, mPosition.y + 0.498f);
	}
	
	 void LoadSprite () {
		Resources.UnloadUnusedAssets();

		// Uses the equipped in-app skin's atlas when one exists, else DefaultPenguin. The animator
		// on the new instance replaces penguinAnimator.
		Inapp selected = Inapp.GetEquippedInapp();
		
		string atlasName = "DefaultPenguin";
		if (selected != null) {
			atlasName = selected.atlas;
		}

		GameObject gObj = (GameObject)Instantiate (Resources.Load<GameObject>("Prefabs/PlayerSkins/"+atlasName));
		gObj.transform.parent = penguinRoot;
		gObj.transform.localPosition = new Vector3 (-0.2479995f, 0.1699999f, 0.03f);
		gObj.transform.localScale = new Vector3 (1.49f, 1.49f, 1.49f);
		this.penguinAnimator = gObj.GetComponent<Animator>();
	}

	 /// <summary>
	 /// Blinks during the grace period. sin(t*40) repeats about every 0.157 s and is at or above
	 /// 0.5 for one third of each cycle, which is when alpha is 1; otherwise alpha is 0. When the
	 /// timer runs out, the colour is restored to opaque white.
	 /// </summary>
	 void UpdateInvincibility () {
		if (invincibilityTimer > 0) {
			invincibilityTimer -= DeltaTime.time;
			if (invincibilityTimer <= 0) {
				penguinMaterial.color = Color.white;
			}
			else {
				float j = Mathf.Sin(invincibilityTimer * 40);
				if (j < .5f) j = 0;
				else j = 1;
				var col = penguinMaterial.color;
				col.a = 1f * j;
				penguinMaterial.color = col;
			}
		}
	}
	
	 void Update(){
		if (DeltaTime.IsPaused()) {
			return;
		}

		UpdateInvincibility();

		UpdateTouches();

		// The goal jump action is ticked before the state check below, because that check returns
		// for JUMPTOGOAL.
		if(mState == PlayerState.JUMPTOGOAL && this.jumpToGoal != null)
		{
			this.jumpToGoal.Tick(DeltaTime.time);
		}

		if (mState == PlayerState.IDLE) {
			UpdateIdle ();
		}
		else if (mState == PlayerState.DEAD || mState == PlayerState.FINISHED  || mState == PlayerState.JUMPTOGOAL) {
			return;
		}
		else {		
			if(mState == PlayerState.RECOVER){
				// Slows x toward zero at 1.5 × Acceleration (about 20 units/s²) until the 0.4 s
				// timer ends and the state becomes JUMPING.
				mVelocity.x -= Mathf.Sign(mVelocity.x) * DeltaTime.time * Acceleration * 1.5f;
				if(mRecoveryTimer.Update(DeltaTime.time)){
					mState = PlayerState.JUMPING;
				}
			}

			if(mState != PlayerState.RECOVER)
				ControlJump();
			// Only GROUNDED and JUMPING add speed. FALL, BOUNCE and WALL_SLIDE keep their x
			// velocity.
			if(mState == PlayerState.GROUNDED || mState == PlayerState.JUMPING){
				
				Accelerate();
			}
			
			Gravity();
			LimitVelocity();
			
			// Cleared before CheckCollision so that only this frame's callbacks can set a slope
			// angle or ground contact.
			mAngleTo = 0f;
			mGroundCheck = false;
			
			CheckCollision();

			// Falling below y -3 forces death even with invincibility.
			if(mPosition.y < -3f)
				Die(true);

			// Die leaves the state unchanged when invincibility absorbs the hit, so the frame then
			// goes on.
			if(mState == PlayerState.DEAD)
				return;
			
			CheckSliding();
			
			if(!mGroundCheck && mState != PlayerState.WALL_SLIDE){
				mGroundCount++;
				// Falls only after three frames without ground while moving down on flat tilt.
				// This keeps short gaps and slopes from breaking a run.
				if(mVelocity.y < 0f && mGroundCount >= 3 && Mathf.Abs(mAngleTo) < 0.01f){
					Fall();
				}
			}
			
			// Returns after any hazard hit, even when invincibility absorbed it, so tilt and
			// particles skip that frame.
			if(level.CheckHazards(GetCenter(), GetRect())) {
				Die();
				return;
			}

			// At 60 fps the factor is about 0.058, so each frame closes roughly 6% of the gap.
			mAngle = Mathf.Lerp(mAngle, mAngleTo, DeltaTime.time*3.5f);
			
			this.penguinRoot.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, -mAngle));
			
			if(mState == PlayerState.GROUNDED || mState == PlayerState.WALL_SLIDE){
				// Smoke spawns every 0.1 s while grounded or sliding.
				if(mParticleTimer.Update(DeltaTime.time)){
					if(mState == PlayerState.GROUNDED){
						Vector3 position = new Vector3(mPosition.x + mSizeFloat.x * 0.5f ,mPosition.y + 0.03f ,mPosition.z);
						Vector3 velocity = Vector3.zero;
						float randRadians = UnityEngine.Random.Range(0f,Mathf.PI*2f);
						// Velocity points backward along the slope, plus a random offset of radius
						// 0.6.
						velocity.x = Mathf.Cos(mAngleTo)*(-mDir) + Mathf.Cos(randRadians) * 0.6f;
						velocity.y = Mathf.Sin(mAngleTo)*(-mDir) + Mathf.Sin(randRadians) * 0.6f;
						ParticleManager.Smoke.SpawnRandomSmoke(position,velocity,mAngleTo,0.75f);

					}
					else{
						// The puff sits 1.3 widths behind the facing side at 80% of the height,
						// which is where the wall is during a slide.
						Vector3 position = new Vector3(mPosition.x + mSizeFloat.x * 0.5f - mDir*mSizeFloat.x * 1.3f ,mPosition.y + mSizeFloat.y*0.8f ,mPosition.z);
						Vector3 velocity = Vector3.zero;
						float randRadians = UnityEngine.Random.Range(0f,Mathf.PI*2f);
						float angle =  mDir * -90f * Mathf.Deg2Rad;
						velocity.x = Mathf.Cos(angle)*(-mDir) + Mathf.Cos(randRadians) * 0.6f;
						velocity.y = Mathf.Sin(angle)*(-mDir) + Mathf.Sin(randRadians) * 0.6f;
						ParticleManager.Smoke.SpawnRandomSmoke(position,velocity,mDir*90f,0.75f);
					}
					mParticleTimer.Reset();
				}
			}
		}
	}

	public void Die (bool forceDie = false) {
		// Invincibility absorbs one non-forced death and turns into 3 s of grace. An already
		// running grace period blocks even a forced death at the next check.
		if (!forceDie && Invincibility) {
			Debug.Log ("died with invincibility");
			Player.Invincibility = false;
			invincibilityTimer = 3f;
			SoundManager.Ptr().StarPowerupSound();
			ParticleManager.Die.DestroyEffect (new Vector3 (GetCenter ().x, GetCenter ().y, 0.5f), Color.white);
			HUDManager.shared.HidePowerupIndicator(PowerupType.INVINCIBILITY);
		}
		if (invincibilityTimer > 0) {
			return;
		}

		if(mState != PlayerState.DEAD){
			CameraFollow.shared.StartShake(0.5f, new Vector3(3f, 3f, 0f),16f);

			mState = PlayerState.DEAD;
			this.penguinAnimator.gameObject.SetActive (false);

			ParticleManager.Die.DieEffect ((Vector3)GetCenter ());
			SoundManager.Ptr().PlayerDeathSound();

			// For example, with 3 lives the life-lost screen gets 3 and the count becomes 2. At 1
			// life the failed menu opens instead and the count drops to 0.
			if (mLives > 1) {
				hudManager.OpenLifeDecrease(mLives);
			}
			else {
				hudManager.OpenFailedMenu();
			}
			mLives -= 1;
			Icecream.icecream1Count = 0;
			Icecream.icecream2Count = 0;
			// The key collected this session is kept only once it is secured.
			if (!Key.Secured)
				Key.SessionCollected = false;

			RemovePowerups();
		}
	}
	
	public static void CreateJumpEffect(Vector3 position, float rotation, float depth){
	}	

	 void UpdateTouches(){
		// A mouse press triggers once, but holding W calls StartJump every frame. A press over any
		// 2D collider, which is how UI is detected here, is ignored.
		if(Input.GetMouseButtonDown(0) || Input.GetKey(KeyCode.W)){
				Collider2D uiHit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint (Input.mousePosition));
				if(uiHit == null){
					StartJump();
				}
		}

		if(!Input.GetMouseButton(0) && !Input.GetKey(KeyCode.W)){
			// The jump ends after 0.03 s without input. This uses Time.deltaTime, unlike the
			// DeltaTime.time used elsewhere.
			endJumpTimer += Time.deltaTime;
			if( endJumpTimer > 0.03f && mJump) {
				EndJump();
			}
		} else {
			endJumpTimer = 0;
		}
	}
	float endJumpTimer = 0;
	public void StartJump(){
		// Input is ignored while any popup is open.
		if (Popup.count == 0)
			mJump = true;
		
	}
	
	public void StartRun(){
		// The first StartRun after a reset reports a checkpoint with a null checkpoint argument.
		if(!mStart)
		{
			Checkpoint.OnCheckpoint (this, null);
		}
		mStart = true;
	}
	
	  void EndJump(){
		mJump = false;
		mJumpDelay = false;
	}
	
	  void UpdateIdle(){
		// Leaves IDLE for FALL once a start or jump arrives and no Tutorial is under the main
		// camera, consuming both flags. Otherwise enemyPause counts idle frames and unschedules
		// enemies only when it first reaches 1; nothing here resets it.
		if(mStart || mJump)
		{
			Tutorial arrowController = Camera.main.GetComponentInChildren <Tutorial>();
			if(arrowController == null)
			{			
				mJump = false;
				mStart = false;
				mState = PlayerState.FALL;
				BaseEnemy.ScheduleEnemies();
			}
			
		}
		else{
			enemyPause ++;
			if(enemyPause == 1){
				BaseEnemy.UnscheduleEnemies();
			}
		}
	}

	int enemyPause= 0;
	int oldTouchCount;
	
	 /// <summary>
	 /// In the air, acceleration is scaled by 0.6: 13.33 × 0.6 ≈ 8 units/s².
	 /// </summary>
	 void Accelerate(){
		if(mState == PlayerState.GROUNDED)
			mVelocity.x += (Acceleration) * DeltaTime.time * mDir;
		else
			mVelocity.x += (Acceleration) * DeltaTime.time * mDir * 0.6f;
	}

	 /// <summary>
	 /// Returns whether a wall hit becomes a slide: true when the tile one row above the hit tile
	 /// is solid, or when the tile one column back toward the player and one row below is empty.
	 /// Otherwise the caller may bounce. It never returns true while grounded or already sliding.
	 /// </summary>
	 bool CheckSlideStart(){
		if(mState == PlayerState.GROUNDED || mState == PlayerState.WALL_SLIDE)
			return false;
		
		byte tileCorner = level.GetData (xCollisionTile.x,xCollisionTile.y + 1);
		if(tileCorner > 0)
		{
			return true;
		}

		byte tileSide = level.GetData(xCollisionTile.x - xCollisionSide , xCollisionTile.y-1);

		if(tileSide == 0)
		{
			return true;
		}

		return false;
	}
	
	 void CheckSliding(){
		// A slide ends in a fall once CheckRectCollision reports true.
		if(mState == PlayerState.WALL_SLIDE && CheckRectCollision()){
			Fall ();
		}
	}
	
	 /// <summary>
	 /// A side hit that is not a slide bounces only when it lies in the wanted direction mDirTo;
	 /// any other side hit does nothing here.
	 /// </summary>
	 override protected void OnXCollide(){
		
		
		if(CheckSlideStart()){
			Slide ();
		}
		else if(xCollisionSide == mDirTo){
			Bounce();
		}
		
	}
	
	 override protected void OnYCollide(int side){
		// Side -1 is a floor hit.
		if(side == -1){
			SetGrounded (0f);
		}
	}

	 override protected void OnSlope(float angle) {
		mAngleTo = angle * RecoverTime;
		SetGrounded (angle);
	}

	 override protected void AfterXCollision() {
		// After a side move, the enemy check passes false; after a vertical move, it passes
		// whether the player is moving down.
		if (mState != PlayerState.DEAD)
			RestoreManager.Ptr.CheckEnemies (false);
	}

	 override protected void AfterYCollision() {
		if (mState != PlayerState.GROUNDED && mState != PlayerState.DEAD) {
			RestoreManager.Ptr.CheckEnemies (mVelocity.y < 0);
		}
	}
	
	 /// <summary>
	 /// Has no effect while IDLE. A BOUNCE landing first becomes RECOVER, which the next condition
	 /// excludes, so that landing never sets GROUNDED.
	 /// </summary>
	 void SetGrounded(float angle){
		if(mState != PlayerState.IDLE){
			mGroundCheck = true;
			mJumpCount = 0;
			
			if(mState == PlayerState.BOUNCE){
				mState = PlayerState.RECOVER;
				penguinAnimator.Play ("idleAnim");
				mRecoveryTimer.Reset();
			}
			
			if(mState != PlayerState.FINISHED && mState != PlayerState.GROUNDED && mState != PlayerState.RECOVER){
				// The landing puff needs a fall faster than 4.665, which is half of JumpVelocity.
				if(mVelocity.y < -4.665f){
					ParticleManager.Smoke.JumpEffect(new  Vector3(mPosition.x + mSizeFloat.x * 0.5f,mPosition.y - mSizeFloat.y * 0.2f ,mPosition.z),-angle);
				}
				penguinAnimator.Play ("hopAnim");
				mGroundCount = 0;
				mState = PlayerState.GROUNDED;
			}

			

			if(mState == PlayerState.GROUNDED){
				RestoreDirection();
			}
		}
	}
	
	 /// <summary>
	 /// Pushes the player up at JumpVelocity and away from the wall at MaxSpeed. BOUNCE blocks both
	 /// Jump and Fall until the next landing.
	 /// </summary>
	 void Bounce(){
		CameraFollow.shared.StartShake(0.25f, new Vector3(1f,1f,0f),16);
		SoundManager.Ptr().BounceSound();
		ParticleManager.Smoke.BounceEffect((Vector3)GetCenter());
		penguinAnimator.Play ("bounceAnim");
		mVelocity.y = JumpVelocity ;
		mState = PlayerState.BOUNCE;
		mVelocity.x = -xCollisionSide * MaxSpeed;
	}

	 /// <summary>
	 /// Stops vertical motion and turns mDir away from the wall: a hit on side 1 faces left. mDirTo
	 /// is untouched, so landing restores it, and the sprite is scaled by -mDir so it faces the
	 /// wall.
	 /// </summary>
	 void Slide(){
		ParticleManager.Smoke.JumpEffect(new Vector3(mPosition.x + mSizeFloat.x * .5f + xCollisionSide * mSizeFloat.x * 1.2f,mPosition.y ,mPosition.z),90f*mDir); 

		mVelocity.y = 0f;
		if(xCollisionSide == 1){
			TurnLeft();
		}
		else if(xCollisionSide == -1){
			TurnRight();
		}
		
		if(mState == PlayerState.JUMPING){
			penguinAnimator.Play ("jumpToWallAnim");
		}
		else{
			penguinAnimator.Play ("fallToWallAnim");
		}
		mJumpCount = 0;
		mState = PlayerState.WALL_SLIDE;

		penguinAnimator.transform.localScale = new Vector3 (-mDir * 1.49f, 1.49f, 1.49f);
	}
	
	
	
	void TurnLeft(){
		mDir = -1f;
	}
	void TurnRight(){
		mDir = 1f;
	}
	/// <summary>
	/// Sets only the wanted direction; it takes effect at the next RestoreDirection, for example on
	/// landing.
	/// </summary>
	public void Turn(int dir){
		mDirTo = dir;
	}
	
	 void ToggleTurn(){
		if(mDir == 1)
			TurnLeft();
		else
			TurnRight();
	}
	 /// <summary>
	 /// Applies mDirTo and mirrors the sprite to match. The branch leaves mDir at 1 for any value
	 /// other than -1.
	 /// </summary>
	 void RestoreDirection(){
		mDir = mDirTo;
		penguinAnimator.transform.localScale = new Vector3 (mDir * 1.49f, 1.49f, 1.49f);
		if(mDir == -1)
			TurnLeft();
		else
			TurnRight();
	}
	
	 void ControlJump(){
		if(mJump){
			Jump();		
		}
		// A jump ends in a fall once the player moves down or the 1.7 s jump timer ends.
		if( mState == PlayerState.JUMPING){
			if(mVelocity.y < 0 || mJumpTimer.Update(DeltaTime.time)){
				Fall();
			}
		}
	}
	
	 void Jump(){
		if(mState != PlayerState.BOUNCE){
			// Jumping is allowed from the ground, from a wall, or with DoubleJump while mJumpCount
			// ≤ 1. For example, a ground jump sets the count to 1; after release, an air press
			// raises it to 2 and resets the timer; a third press fails.
			if((mState == PlayerState.GROUNDED || mState == PlayerState.WALL_SLIDE || (!mJumpDelay && DoubleJump && mJumpCount <= 1))){
				if(!mJumpDelay){
					mJumpCount ++;
					
					SoundManager.Ptr().JumpSound ();
					
					if(mJumpCount == 1){
						mJumpTimer.Reset();
					}
					
					if(mJumpCount == 2){
						ParticleManager.Smoke.JumpEffect(new Vector3(mPosition.x + mSizeFloat.x * 0.5f,mPosition.y ,mPosition.z),0);
						mJumpTimer.Reset();
					}
					
					mVelocity.y = JumpVelocity;
					
					// A wall jump leaves at MaxSpeed along mDir, which Slide already turned away
					// from the wall.
					if(mState == PlayerState.WALL_SLIDE){
						mVelocity.x = MaxSpeed*mDir;
						penguinAnimator.transform.localScale = new Vector3 (mDir * 1.49f, 1.49f, 1.49f);
						penguinAnimator.Play ("jumpAnim");
					}
					
					mState = PlayerState.JUMPING;
					
					mJumpDelay = true;
					
					if(mJumpCount == 1){
						penguinAnimator.Play ("jumpAnim");
					}
					else if(mJumpCount == 2){
						penguinAnimator.Play ("doubleJumpAnim");
					}
					penguinAnimator.transform.localScale = new Vector3 (mDir * 1.49f, 1.49f, 1.49f);
				}
			}
			
		}
		// Adds the hold boost every frame of a rising JUMPING state, including frames where no new
		// jump starts.
		if(mState == PlayerState.JUMPING && mVelocity.y > 0){
			mVelocity.y += JumpAdd * DeltaTime.time * mJumpTimer.ProgressInvert();
		}
	}

	/// <summary>
	/// Starts a jump from outside, skipping the jump-count rules. It leaves mJumpCount unchanged
	/// and clears mJumpDelay.
	/// </summary>
	public void AutoJump(){
		if(mState != PlayerState.DEAD){
		
		
			SoundManager.Ptr ().JumpSound ();
			
	
				penguinAnimator.Play ("jumpAnim");
			
				mJumpTimer.Reset ();
				
				mVelocity.y = JumpVelocity;
			

			mState = PlayerState.JUMPING;
			
			mJumpDelay = false;
		}
	}
	
	 void Fall(){
		// Ignored in FALL and BOUNCE. The animation depends on whether the fall follows a jump or
		// starts directly.
		if(mState != PlayerState.FALL && mState != PlayerState.BOUNCE){
			if(mJumpCount == 1){
				penguinAnimator.Play ("fallAnim");
			}
			else if(mJumpCount == 0){
				penguinAnimator.Play ("directFallAnim");
			}
			
			mState = PlayerState.FALL;
			if(mJumpCount == 0) mJumpCount = 1;
		}
	}
	
	 void Gravity(){
		if(mState == PlayerState.WALL_SLIDE){
			mVelocity.y += (WallSlideGravity) * DeltaTime.time;
		}
		else{
			// At 60 fps, normal gravity removes about 0.78 from y velocity per frame.
			mVelocity.y += (NormalGravity) * DeltaTime.time;
		}
	}
	
	 void LimitVelocity(){
		float maxSpeed = MaxSpeed;
		// Each stack adds a smaller share of MaxSpeed: two stacks give 3.66 + 1.83 + 1.464 ≈ 6.95.
		// From the sixth stack on, the added share is zero or negative.
		for(int i = 0 ; i < SpeedAdd ; i++)
		{
			maxSpeed+= MaxSpeed * (0.5f - (float)i*0.1f);
		}
		mVelocity.x = Mathf.Clamp(mVelocity.x, -maxSpeed,  maxSpeed);
		mVelocity.y = Mathf.Clamp(mVelocity.y, -MaxSpeedY, MaxSpeedY);
	}
	
	public float GetDirection()
	{
		// Returns the wanted direction. GetLookDirection returns the current facing, which differs
		// during a wall slide.
		return mDirTo;
	}

	   public float GetLookDirection()
	{
		return mDir;
	}
	private BaseAction jumpToGoal;
	/// <summary>
	/// Parents the player to the goal so the basket's local position is the target, then hands
	/// movement to ActionJumpTo. Duration = 0.2 + 0.15 × distance: at distance 4 that gives 0.8 s,
	/// and an animator speed of 0.517 / 1.04 ≈ 0.50. Goal.StartFly and the HUD fade both use the
	/// same time.
	/// </summary>
	public void JumpToGoal(Goal goal)
	{
		if(mState != PlayerState.JUMPTOGOAL){
			PlayerMask.shared.gameObject.SetActive(false);
			goalPosition = goal.GetBasketPosition(false);
			goalWorldPosition = goal.GetBasketPosition(true);
			this.transform.parent = goal.transform;
			mAngle = mAngleTo = 0f;
			this.penguinRoot.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, -mAngle));
			mState = PlayerState.JUMPTOGOAL;

			float time = 0.2f + (goalPosition - this.transform.localPosition).magnitude * 0.15f;

			this.jumpToGoal = new ActionJumpTo(this.gameObject, goalPosition, 1.9f, time);
			
			
			penguinAnimator.Play ("goalAnim");
			penguinAnimator.speed =  0.517f / (time * 1.3f);


			goal.Invoke ("StartFly", time);


			this.hudManager.FadeToCompletion(time);
		}
	}
	
	public Vector3 GetGoalPosition()
	{
		// The basket position in world space, stored when the goal jump starts.
		return goalWorldPosition;
	}

	public PlayerState GetState()
	{
		return mState;
	}
}
