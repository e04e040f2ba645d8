/*
 * A rolling barrel hazard. Each frame it adds gravity, clamps its velocity and lets the
 * CollidableNode base move it through the level. It puffs smoke behind itself while on flat ground
 * or a slope, and it bursts and deactivates on any sideways hit. Start sets only its size,
 * position and animation, so SetDirection is needed to give it horizontal speed.
 */
using UnityEngine;

public class Barrel : CollidableNode
{
	public tk2dSprite sprite;

	public MySpriteAnimation animator;

	private bool slope;

	public float enemySpeed = 2.33f;

	public int mDirection = 1;

	//particle timer
	Timer particleTimer = new Timer(0.2f);

	Color32 destroyColor = new Color32(255, 255, 255, 255);

	private void Start()
	{
		mSize = new Vector2(30f, 22f);

		mSizeFloat = mSize / intScale;
		
		mPosition = transform.localPosition;


		animator.AddAnimationClip("barrel", "barrel", 4, 0.4f, true);
		animator.PlayAnimation("barrel");

	}

	private void Update()
	{
		Gravity();

		LimitVelocity();

		CheckCollision();


		if(animator.IsVisible() && particleTimer.Update(DeltaTime.time)) {
			// A vertical speed near zero means it is on flat ground. The slope flag covers rolling
			// downhill, where the y speed is not zero.
			if(Mathf.Abs(mVelocity.y) < 0.01f || slope) {

				Vector3 startPos = new Vector3(mPosition.x + mSizeFloat.x * 0.5f, mPosition.y, mPosition.z + 1.5f);

				Vector3 dir = Vector3.zero;

				float r = Random.Range(0, Mathf.PI * 2);

				// Smoke drifts against the roll direction, and the random angle spreads it by at
				// most 0.4 sideways and 0.15 vertically.
				dir.x = (-mDirection) + Mathf.Cos(r) * 0.4f;
				dir.y = Mathf.Sin(r) * 0.15f;

				ParticleManager.Smoke.SpawnRandomSmoke(startPos, dir, 0, 0.75f);
			}
		}
	}

	public void SetDirection(int dir) {
		mDirection = dir;
		mVelocity.x = mDirection * 2.33f;

		if(mDirection == 1)
			sprite.FlipX = true;
	}

	private void Gravity()
	{
		mVelocity.y += -46.66f * DeltaTime.time;

	}

	private void LimitVelocity()
	{
		mVelocity.x = Mathf.Clamp(mVelocity.x, -2.33f, 2.33f);
		mVelocity.y = Mathf.Clamp(mVelocity.y, -8.33f, 8.33f);
	}

	protected override void OnSlope(float angle)
	{
		slope = true;
	}
	
	protected override void OnYCollide(int side)
	{
		slope = false;
	}
	
	protected override void OnXCollide()
	{
		ParticleManager.Die.DestroyEffect(transform.localPosition + new Vector3(mSizeFloat.x * 0.5f, mSizeFloat.y * 0.5f, 0), destroyColor);

		Vector3 dist = Camera.main.transform.localPosition - transform.localPosition;

		// Only x and y count, so camera depth does not matter. An offset of (9, 12) gives 15,
		// which is not under 15, so no sound plays.
		float d = dist.x * dist.x + dist.y * dist.y;

		d = Mathf.Sqrt(d);
		if(d < 15)
			SoundManager.Ptr().BarrelSound();
		gameObject.SetActive(false);
	}

	public void Destroy() {
		OnXCollide();
	}
}
