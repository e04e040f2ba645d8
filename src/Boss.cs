/*
 * A chase boss driven by level triggers. Each frame CheckTriggers tests the enabled BossTrigger
 * rectangles. A SPAWN trigger touched by the player places and starts the boss. After that, JUMP,
 * CHANGE_SPEED and GATE triggers touched by the boss make it jump, ease toward a new speed or seal
 * a gate with wall tiles. Landing while SLIPPING crashes it dead. OnRestart restores the changed
 * tiles and gates.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The meaning of value1 and value2 depends on the type. For JUMP, value1 is the start velocity and
/// value2 the jump timer length. For CHANGE_SPEED, value1 is the target speed.
/// </summary>
[System.Serializable]
public class BossTrigger {
	public BossTriggerType type;
	public Rect rect;
	public Vector3 pos;

	public float value1, value2;

	public BossGate gate;

	public bool enabled = true;
}

public class Boss : CollidableNode
{
	public static Boss shared = null;

	private BossStatus status;

	private float stopTimer;

	private bool init;

	public Animator bossAnimator;

	public float JumpAdd = 38.33f;

	Timer jumpTimer;

	private bool slope;

	public float enemySpeed = 2.33f;

	/// <summary>
	/// Set to 0.15 when a wall slide starts, so a JUMP trigger cannot fire for that long.
	/// </summary>
	float jumpCooldown = 0;

	bool started = false;

	public int mDirection = 1;

	[SerializeField]
	public List<BossTrigger> triggers = new List<BossTrigger>();

	private Vector3 startPos = Vector3.zero;

	/// <summary>
	/// Each entry packs a tile's x, its y and its previous data byte into one vector, so OnRestart
	/// can put the level back.
	/// </summary>
	List<Vector3> createdWallTiles = new List<Vector3>();
	List<BossGate> bossGates = new List<BossGate>();

	float targetSpeed;
	bool useTargetSpeed;
	float targetSpeedTimer;

	//particle timer
	Timer particleTimer = new Timer(0.2f);

	bool alive = true;

	public bool withMachine = false;

	public void SetStarted(bool started) { this.started = started; } 

	private void Start()
	{
		shared = this;

		jumpTimer = new Timer(0);

        nearTileCheckCount = 2;

		mSize = new Vector2(40, 120);

		mSizeFloat = mSize / intScale;
		
		mPosition = transform.position;


		string clip = "boss";
		if(withMachine)
			clip = "mboss";

		// startPos is captured only once, because OnRestart calls Start again after the boss has
		// moved.
		if(startPos == Vector3.zero)
			startPos = transform.position;

		Reset();
		init = true;
	}

	void OnDestroy() {
		if(shared == this) {
			shared = null;
		}
	}

	public bool CanJump() {
		return jumpCooldown <= 0;
	}

	public void Reset() {

		foreach(BossTrigger t in triggers)
			t.enabled = true;

		Debug.Log("Boss reset!");

		jumpCooldown = 0;

		bossAnimator.Play("idle");
		status = BossStatus.IDLE;
		alive = true;

		slope = false;
		started = false;

        gameObject.SetActive(true);

		SetDirection( 1);

		mVelocity = new Vector2(enemySpeed * mDirection, 0);

		targetSpeed = enemySpeed;
		useTargetSpeed = false;

		transform.position = startPos;

        BossBananaTrigger.ResetAllBananas();
	}

	public void SetSpeed(float targetSpeed) {
        this.targetSpeed = targetSpeed;
        useTargetSpeed = true;
        targetSpeedTimer = 0;
    }

	public void Slip() {
        Debug.Log("Boss started slipping");

        Jump(0.1f, 3);


        bossAnimator.Play("slip");
        mVelocity.x = (enemySpeed * 0.5f) * mDirection;

		status = BossStatus.SLIPPING;
	}

	public BossStatus GetStatus() {
		return status;
	}


	private void Update()
	{
		CheckTriggers();

		if(!started)
			return;

		if(alive) {
			
			if(status == BossStatus.JUMP || status == BossStatus.SLIPPING)
			{
				mVelocity.y += JumpAdd * DeltaTime.time * jumpTimer.ProgressInvert();
				jumpTimer.Update(DeltaTime.time);
			}

			// Once upward speed turns negative the jump becomes a fall. A SLIPPING boss is never
			// switched this way.
			if(status == BossStatus.JUMP && mVelocity.y < 0) {
				status = BossStatus.FALL;
				bossAnimator.Play("jump");
			}

			if(useTargetSpeed) {
				// The blend factor grows by 0.1 per second, so the flag clears after ten seconds.
				// Because each frame lerps from the current speed, most of the change happens well
				// before that.
				targetSpeedTimer += DeltaTime.time * 0.1f;

				mVelocity.x = Mathf.Lerp(mVelocity.x, targetSpeed * mDirection, targetSpeedTimer);

				if(targetSpeedTimer >= 1.0f) {
					useTargetSpeed = false;
					targetSpeedTimer = 0;
				}
			}

			if(status == BossStatus.STOP) {
				stopTimer += DeltaTime.time;

				// Slows from full speed to zero over 2.5 seconds, when stopTimer * 0.4 reaches 1.
				// Lerp clamps the result after that.
				mVelocity.x = Mathf.Lerp(enemySpeed * mDirection, 0, stopTimer * 0.4f);
			}

			if(jumpCooldown > 0)
				jumpCooldown -= DeltaTime.time;
			

			Gravity();

			LimitVelocity();

			CheckCollision();


			if(particleTimer.Update(DeltaTime.time)) {
				if(Mathf.Abs(mVelocity.y) < 0.01f || slope) {

					Vector3 startPos = new Vector3(mPosition.x + mSizeFloat.x * 0.5f, mPosition.y, mPosition.z);

					Vector3 dir = Vector3.zero;

					float r = Random.Range(0, Mathf.PI * 2);

					dir.x = (-mDirection) + Mathf.Cos(r) * 0.4f;
					dir.y = Mathf.Sin(r) * 0.15f;

					ParticleManager.Smoke.SpawnRandomSmoke(startPos, dir, 0, 0.75f);
				}
			}

			if(status != BossStatus.SLIPPING && GetRect().Overlaps(Player.shared.GetRect()))
				Player.shared.Die(false);
		
		}
		
	}

	void CheckTriggers()
	{
		for(int i = 0; i < triggers.Count; i++) {

			BossTrigger bt = triggers[i];

			if(!bt.enabled)
				continue;

			Rect checkRect = GetRect();

			if(bt.type == BossTriggerType.SPAWN )
				checkRect = Player.shared.GetRect();

			if(bt.rect.Overlaps(checkRect)) {

				// A JUMP trigger fires only from WALLSLIDE or RUN once the cooldown has run out.
				// Otherwise it stays enabled and can fire on a later frame.
				if(bt.type == BossTriggerType.JUMP && CanJump()) {

					if(status == BossStatus.WALLSLIDE || status == BossStatus.RUN) {
						Jump(bt.value2, bt.value1);

						bt.enabled = false;
						// Every branch that fires disables its trigger and breaks, so at most one
						// trigger acts per frame.
						break;
					}
				}
				else if(bt.type == BossTriggerType.SPAWN ) {
					// Reset clears started and moves the boss to startPos, so position, direction
					// and started must be set after it. The direction copies the player's facing.
					Reset();

					transform.position = bt.pos;
					mDirection = (int)Player.shared.GetDirection();
					mVelocity = new Vector2(enemySpeed * mDirection, 0);

					started = true;

					status = BossStatus.RUN;
					bossAnimator.Play("run");

					bt.enabled = false;

					break;
				}
				else if(bt.type == BossTriggerType.CHANGE_SPEED) {

					SetSpeed(bt.value1);

					bt.enabled = false;
					break;
				}
				else if(bt.type == BossTriggerType.GATE) {

					// A gate reached before the boss has started is still used up, without
					// building the wall.
					if(started)
						CreateWall(bt.gate);

					bt.enabled = false;
					break;
				}

			}

		}
	}

	public void OnRestart() {

		for(int i = 0; i < triggers.Count; i ++) {
			triggers[i].enabled = true;
		}

		foreach(Vector3 v in createdWallTiles) {
			int x = (int)v.x;
			int y = (int)v.y;
			int data = (int)v.z;

			level.SetData(x, y, (byte)(data));
		}

		createdWallTiles.Clear();

		foreach(BossGate g in bossGates)
			g.Reset();
		
		// Start re-registers shared and calls Reset. startPos is already set, so the boss returns
		// to its first position.
		Start();
	}

	public void SetDirection(int dir) {
		mDirection = dir;
		mVelocity.x = mDirection * enemySpeed;

		Vector3 scale = bossAnimator.gameObject.transform.localScale;
		scale.x = mDirection * 1.55f;
		bossAnimator.gameObject.transform.localScale = scale;
	}

	void Slide() {

		// A slide starts only on hitting a wall in the direction of travel while not already
		// sliding.
		if(status != BossStatus.WALLSLIDE && xCollisionSide == mDirection) {
			ParticleManager.Smoke.JumpEffect(new Vector3(mPosition.x + mSizeFloat.x * 0.5f + xCollisionSide * mSizeFloat.x * 1.2f, mPosition.y, mPosition.z), (90 * mDirection));

			jumpCooldown = 0.15f;
			status = BossStatus.WALLSLIDE;

			bossAnimator.Play("slide");

			mVelocity.y = 0;

			Debug.Log("Slide");
		}

	}

	bool CheckSlideStart() {

		byte b = level.GetData(xCollisionTile.x, xCollisionTile.y + 1);

		if(b > 0)
			return true;

		b = level.GetData(xCollisionTile.x - xCollisionSide, xCollisionTile.y - 1);

		if(b == 0)
			return true;

		return false;

	}

	private void Gravity()
	{
		float time = DeltaTime.time;

		if(status == BossStatus.SLIPPING)
			time *= 0.6f;

		float gravity = -46.66f;

		// Sliding scales gravity to 7 percent, about -3.27, so the boss sinks slowly. Slipping
		// instead runs time at 60 percent.
		if(status == BossStatus.WALLSLIDE)
			gravity = gravity * 0.07f;

		mVelocity.y += gravity * time;
	}

	private void LimitVelocity()
	{
		if(status != BossStatus.SLIPPING) {
			mVelocity.x = Mathf.Clamp(mVelocity.x, -5f, 5f);
			mVelocity.y = Mathf.Clamp(mVelocity.y, -16.66f, 16.66f);
		}
	}

	protected override void OnSlope(float angle)
	{
		slope = true;
	}

	protected override void OnYCollide(int side)
	{
		// Landing from SLIPPING is the crash. It plays the death sound, clears alive so Update
		// stops all movement, and drops the first child by 0.25.
		if(status != BossStatus.STOP) {
			if(status != BossStatus.SLIPPING) {
				slope = false;

				status = BossStatus.RUN;
				bossAnimator.Play("run");
			}
			else {

				SoundManager.Ptr().BossDeath();

				alive = false;

				bossAnimator.Play("crash");

				transform.GetChild(0).position += new Vector3(0, -0.25f, 0);

				CameraFollow.shared.StartShake(0.35f, new Vector3(3, 3, 0), 16);

			}
		}
	}
	
	protected override void OnXCollide()
	{
		if(status != BossStatus.SLIPPING)
			Slide();
	}

	public void Destroy() {

		Particle.CreateExplosion(transform.localPosition);

		gameObject.SetActive(false);
	}

	public void Jump(float time, float startVelocity) {

		//if slide
		if(status == BossStatus.WALLSLIDE) {
			// Jumping from a wall slide turns the boss around, away from the wall.
			SetDirection(mDirection * -1);
		}

		mVelocity.y = startVelocity;
		status = BossStatus.JUMP;
		jumpTimer.Set(time);
		jumpTimer.Reset();

		bossAnimator.Play("jump");

		Debug.Log("Boss Jump: " + startVelocity.ToString() + ", t: " + time.ToString());

	}

	public void CreateWall(BossGate gate) {
		// The wall column starts floorDistance below the gate and rises tilesHigh tiles. Each tile
		// is set to 2 after its old byte is recorded. For example, a gate at y 10.6 with
		// floorDistance 2 starts at tile y 8.
		Vector3 pos = gate.transform.position - new Vector3(0, gate.floorDistance, 0);

		int posX = (int)pos.x;
		int posY = (int)pos.y;
		for(int i = posY; i < posY + gate.tilesHigh; i ++) {
			int data = level.GetData(posX, i);

			level.SetData(posX, i, (byte)2);

			createdWallTiles.Add(new Vector3((posX), i, data));
		}

		gate.StartMove();

		if(!bossGates.Contains(gate))
			bossGates.Add(gate);

		Debug.Log("wall created");
	}
}
