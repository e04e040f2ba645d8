/*
 * Spawns one-shot particle effects by filling one reusable ParticleSystem.Particle and emitting it
 * through the attached ParticleSystem. Each instance registers itself in Start as one of five
 * static references, chosen by its EmitterType. The composite effects call across those
 * references, so rings go through Ring, smoke through Smoke and droplets through Droplet rather
 * than through the instance the call was made on. Because p is reused, any field an emit leaves
 * unset keeps the value from the previous emit on that same instance. Directions are drawn as
 * random angles in radians and turned into x/y velocities with cos and sin.
 */
using UnityEngine;

public class ParticleManager : MonoBehaviour {
	
	
	Timer particleTimer;
	
	private uint green = 1;
	private uint yellow = 4;
	private uint smallSmoke3;
	private uint purple = 16;
	private uint bigSmoke = 5;
	private uint smallSmoke1 = 2;
	private uint smallSmoke2 = 9;
	private uint icecream1 = 4;
	private uint icecream2 = 15;
	private uint spark = 9;
	private uint key = 5;
	/// <summary>
	/// SpawnRandomSmoke and JumpEffect pick one of these three entries with Random.Range(0,3),
	/// whose integer upper bound is exclusive, so each index 0 to 2 is equally likely.
	/// </summary>
	private uint[] smallSmokes = new uint[]{2,9,0};
	
	public EmitterType type;
	
	// Particle Managers
	public static ParticleManager Sparkle;
	/// <summary>
	/// Each static is set by whichever instance of that EmitterType ran Start last, and stays null
	/// until then. Any effect that calls through it needs that instance to have started first.
	/// </summary>
	public static ParticleManager Smoke;
	public static ParticleManager Ring;
	public static ParticleManager Die;
	public static ParticleManager Droplet;
	
	private Color32 color = new Color32( 255, 255, 255, 255 );
	private Color32 yellowRing = new Color32( 255, 255, 220, 255 );
	private Color32 purpleRing = new Color32( 255, 220, 255, 255 );
	private Color32 bounceRing = new Color32( 255, 255, 255, 255 );
	private Color32 dropColor = new Color32( 200, 200, 255, 128 );
	
	/// <summary>
	/// Shared by every emit on this instance and never reset between calls. For example, the color
	/// set by SpawnRing or the angularVelocity zeroed in DieEffect carries over to later particles.
	/// </summary>
	private ParticleSystem.Particle p = new ParticleSystem.Particle();
	
	uint particleRandom;
	// Use this for initialization
	void Start () {
		// Creating a static reference to the particle manager
		p.color = color;
		// The chain maps each EmitterType to exactly one static slot. A type outside these five
		// registers nowhere.
		if(type == EmitterType.Sparkle ){
			Sparkle = this;
		}
		else if(type == EmitterType.Smoke ){
			Smoke = this;
		}
		else if(type == EmitterType.Ring ){
			// SpawnRing never sets velocity or rotation, so zeroing them once here keeps every
			// ring still and unrotated.
			p.velocity = Vector3.zero;
			p.rotation = 0;
			Ring = this;
		}
		else if(type == EmitterType.Die ){
			Die = this;
		}
		else if(type == EmitterType.Droplet ){
			Droplet = this;
			Droplet.GetComponent<ParticleSystem>().randomSeed = 0;
		}
		
		particleTimer = new Timer(0.5f);
	}
	
	// Update is called once per frame
	void Update () {
		// Holding S plays this system at one tenth speed. Releasing it restores normal speed on
		// the next frame.
		if(Input.GetKey(KeyCode.S)){
			GetComponent<ParticleSystem>().playbackSpeed = 0.1f;
		}
		else{
			GetComponent<ParticleSystem>().playbackSpeed = 1.0f;
		}
	}
	
	public void SpawnDroplet(Vector3 position, Vector3 velocity, float rotation, float size){
		position.z += 0.5f;
		p.position = position;
		p.velocity = velocity;
		p.startLifetime = p.lifetime = 0.4f;
		p.size = size;
		// The rotation argument is not read; the angle comes from the velocity instead. For
		// velocity (1,0), Atan2(0,1) is 0, giving 90 degrees. For (0,1), Atan2(-1,0) is -90,
		// giving 0.
		p.rotation = Mathf.Atan2(-velocity.y,velocity.x)*Mathf.Rad2Deg + 90;
		GetComponent<ParticleSystem>().Emit(p);
	}
	
	public void DropEffect(Vector3 position){
		position.z += 0.3f;
		// Works through the Ring and Droplet statics only, so this instance's own p is untouched.
		// The ring sits at input z + 0.3 and the droplets at input z - 0.3.
		Ring.SpawnRing(position,0.5f,dropColor);
		position.z -= 0.6f;
		float v = 7;
		float r;
		Vector3 vel = Vector3.zero;
		// The bound is drawn again on every check, so the loop stops the first time i equals a
		// fresh draw. Because the smallest draw is 6, this always yields 6 to 8 droplets.
		for(int i = 0; i < Random.Range(6,9); i++){
			v = Random.Range(4f,8);
			r = Random.Range(0,2*Mathf.PI);
			vel.x = Mathf.Cos(r)*v;
			vel.y = Mathf.Sin(r)*v;
			Droplet.SpawnDroplet(position,vel,0,Random.Range(0.16f,0.3f));
		}
	}
	
	/// <summary>
	/// Velocity, rotation and randomSeed keep whatever p already holds on this instance. The color
	/// passed in stays on p for later emits.
	/// </summary>
	public void SpawnRing(Vector3 position, float size, Color32 color){
		position.z -= 0.1f;
		
		p.position = position;
		p.startLifetime = p.lifetime = 0.4f;
		p.color = color;
		p.size = size;
		GetComponent<ParticleSystem>().Emit(p);
	}
	
	public void SpawnRandomSmoke(Vector3 position, Vector3 velocity, float rotation, float size){
		position.z += 0.3f;
		p.position = position;
		p.velocity = velocity;
		p.startLifetime = p.lifetime = 0.5f;
		p.size = size;
		p.rotation = rotation;
		// Identical to SpawnBigSmoke except for this seed choice. Here one of the three
		// smallSmokes entries is picked per particle.
		p.randomSeed = smallSmokes[Random.Range(0,3)];
		
		GetComponent<ParticleSystem>().Emit(p);
	}
	
	public void SpawnBigSmoke(Vector3 position, Vector3 velocity, float rotation, float size){
		position.z += 0.3f;
		p.position = position;
		p.velocity = velocity;
		p.startLifetime = p.lifetime = 0.5f;
		p.size = size;
		p.rotation = rotation;
		p.randomSeed = bigSmoke;
		
		GetComponent<ParticleSystem>().Emit(p);
	}
	
	public void JumpEffect(Vector3 position, float rotation){
		position.z += 0.5f;
		float r;
		float v;
		float x;
		float y;
		float cos = Mathf.Cos(rotation*Mathf.Deg2Rad);
		float sin = Mathf.Sin(rotation*Mathf.Deg2Rad);
		float size;
		
		Vector3 vel = Vector3.zero;
		
		// Gives 5 to 7 puffs, by the same redrawn-bound rule. Each flips a coin between a big puff
		// of size 1 to 1.6 and a small one of size 0.8 to 1.1.
		for(int i = 0; i < Random.Range(5,8); i++){
			if(Random.Range(0,2) == 0){
				p.randomSeed = bigSmoke;
				size = Random.Range(1f,1.6f);
			}
			else{
				size = Random.Range(0.8f,1.1f);
				p.randomSeed = smallSmokes[Random.Range(0,3)];
			}
			r = Random.Range(0,2*Mathf.PI);
			v = Random.Range(1f,2f);
			// Before rotation, speeds along x run 1.3 to 2.6 and along y 0.3 to 0.6, so the puffs
			// spread in a flat ellipse.
			x = Mathf.Cos(r) * v * 1.3f;
			y = Mathf.Sin(r) * v * 0.3f;
			// Rotates (x, y) by `rotation` degrees; at rotation 90 an x-only velocity becomes a
			// y-only one.
			vel.x = x*cos - y*sin;
			vel.y = x*sin + y*cos;
			p.position = position;
			p.velocity = vel;
			p.startLifetime = p.lifetime = 0.5f;
			p.size = size;
			// The sprite is turned by the opposite of the angle used to rotate the velocity.
			p.rotation = -rotation;
			GetComponent<ParticleSystem>().Emit(p);
		}
	}
	
	public void BounceEffect(Vector3 position){
		position.z += 0.5f;
		float r;
		Vector3 vel = Vector3.zero;
		
		Ring.SpawnRing(position,0.7f,bounceRing);
		
		position.z -= 0.6f;
		
		// Gives 3 to 5 puffs. Horizontal speed is 1.8 and vertical speed 1, so the spread is wider
		// than tall.
		for(int i = 0; i < Random.Range(3,6); i++){
			r = Random.Range(0,2*Mathf.PI);
			vel.x = Mathf.Cos(r) * 1.8f;
			vel.y = Mathf.Sin(r);
			if(Random.Range(0,2) == 1){
				Smoke.SpawnRandomSmoke(position, vel, 0, 1.2f);
			}
			else{
				Smoke.SpawnBigSmoke(position, vel, 0, 1.6f);
			}
		}
	}
	
	public void DestroyEffect(Vector3 position, Color32 color){
		position.z += 0.3f;
		float r;
		Vector3 vel = Vector3.zero;
		
		// Unlike the other ring calls, the ring color comes from the caller.
		Ring.SpawnRing(position,0.85f,color);
		
		position.z -= 0.6f;
		
		for(int i = 0; i < Random.Range(6,9); i++){
			r = Random.Range(0,2*Mathf.PI);
			vel.x = Mathf.Cos(r) * 3.5f;
			vel.y = Mathf.Sin(r) * 2.2f;
			if(Random.Range(0,2) == 1){
				Smoke.SpawnRandomSmoke(position, vel, 0, 1.1f);
			}
			else{
				Smoke.SpawnBigSmoke(position, vel, 0, 1.7f);
			}
		}
	}
	
	public void DieEffect(Vector3 position){
		position.z += 0.5f;
		float r;
		float v = 7;
		Vector3 vel = Vector3.zero;
		
		// Caps these at 10 particles for icecream1Count and 5 for icecream2Count. A count of 0 or
		// below emits none.
		for(int i = 0; i < Mathf.Min(Icecream.icecream1Count,10); i++){
			// Angles span only 0 to pi, so sin is never negative and no particle starts moving
			// downward. Horizontal speed is halved: at r = pi/2 the velocity is (0, 7).
			r = Random.Range(0f,Mathf.PI);
			vel.x = Mathf.Cos(r) * v * 0.5f;
			vel.y = Mathf.Sin(r) * v;
			p.position = position;
			p.velocity = vel;
			p.lifetime = p.startLifetime = 1f;
			p.size = 1.4f;
			p.rotation = Random.Range(0,360);
			p.randomSeed = icecream1;
			GetComponent<ParticleSystem>().Emit(p);
		}
		for(int i = 0; i < Mathf.Min(Icecream.icecream2Count,5); i++){
			r = Random.Range(0f,Mathf.PI);
			vel.x = Mathf.Cos(r) * v * 0.5f;
			vel.y = Mathf.Sin(r) * v;
			p.position = position;
			p.velocity = vel;
			p.lifetime = p.startLifetime = 1f;
			p.size = 1.4f;
			p.rotation = Random.Range(0,360);
			p.randomSeed = icecream2;
			GetComponent<ParticleSystem>().Emit(p);
		}
		// One larger particle is added only while Key.SessionCollected is true and Key.Secured is
		// false.
		if(Key.SessionCollected && !Key.Secured){
			r = Random.Range(0f,Mathf.PI);
			vel.x = Mathf.Cos(r) * v * 0.5f;
			vel.y = Mathf.Sin(r) * v;
			p.position = position;
			p.velocity = vel;
			p.lifetime = p.startLifetime = 1f;
			p.size = 2f;
			p.rotation = Random.Range(0,360);
			p.randomSeed = key;
			GetComponent<ParticleSystem>().Emit(p);
		}
		Ring.SpawnRing(position,0.8f,yellowRing);
		for(int i = 0; i < Random.Range(3,6); i++){
			r = Random.Range(0f,Mathf.PI);
			vel.x = Mathf.Cos(r) * v * 0.25f;
			vel.y = Mathf.Sin(r) * v * 0.5f;
			// This zero stays on p for every later emit on this instance.
			p.angularVelocity = 0;
			p.position = position;
			p.velocity = vel;
			p.lifetime = p.startLifetime = 0.6f;
			p.size = 1.5f;
			p.rotation = r*Mathf.Rad2Deg;
			p.randomSeed = spark;
			GetComponent<ParticleSystem>().Emit(p);
		}
		
		// The smoke lands 0.6 lower in z than the ring and sparks, at input z - 0.1.
		position.z -= 0.6f;
		
		for(int i = 0; i < Random.Range(6,9); i++){
			r = Random.Range(0,2*Mathf.PI);
			vel.x = Mathf.Cos(r) * 2;
			vel.y = Mathf.Sin(r);
			if(Random.Range(0,2) == 1){
				Smoke.SpawnRandomSmoke(position, vel, 0, 0.9f);
			}
			else{
				Smoke.SpawnBigSmoke(position, vel, 0, 1.4f);
			}
		}
	}
	
	public void KeyEffect(Vector3 position){
		position.z += 0.5f;
		float r;
		float v = 2.8f;
		Vector3 vel = Vector3.zero;
		
		for(int i = 0; i < Random.Range(4,7); i++){
			r = Random.Range(0,2*Mathf.PI);
			vel.x = Mathf.Cos(r) * v;
			vel.y = Mathf.Sin(r) * v;
			p.position = position;
			p.velocity = vel;
			p.startLifetime = p.lifetime = 0.5f;
			p.size = 1.7f;
			p.rotation = Random.Range(0,360);
			p.randomSeed = yellow;
			GetComponent<ParticleSystem>().Emit(p);
		}
		Ring.SpawnRing(position,0.8f,yellowRing);
	}
	public void ScoreEffect(Vector3 position){
		position.z += 0.5f;
		float r;
		float v = 6;
		Vector3 vel = Vector3.zero;
		
		// Gives 10 to 19 particles, since the bound is redrawn on every check.
		for(int i = 0; i < Random.Range(10,20); i++){
			r = Random.Range(0,2*Mathf.PI);
			vel.x = Mathf.Cos(r) * v;
			vel.y = Mathf.Sin(r) * v;
			p.position = position;
			p.velocity = vel;
			p.startLifetime = p.lifetime = 0.5f;
			p.size = 3;
			p.rotation = Random.Range(0,360);
			p.randomSeed = yellow;
			GetComponent<ParticleSystem>().Emit(p);
		}
		Ring.SpawnRing(position,1.8f,yellowRing);
	}
	public void SmallEffect(Vector3 position){
		position.z += 0.5f;
		float r;
		float v = 2;
		Vector3 vel = Vector3.zero;
		for(int i = 0; i < Random.Range(4,6); i++){
			r = Random.Range(0,2*Mathf.PI);
			vel.x = Mathf.Cos(r) * v;
			vel.y = Mathf.Sin(r) * v;
			p.position = position;
			p.velocity = vel;
			p.startLifetime = p.lifetime = 0.5f;
			p.size = 1.44f;
			p.rotation = Random.Range(0,360);
			p.randomSeed = yellow;
			GetComponent<ParticleSystem>().Emit(p);
		}
		Ring.SpawnRing(position,0.6f,yellowRing);
	}
	public void MediumEffect(Vector3 position){
		position.z += 0.5f;
		float r;
		float v = 2.6f;
		Vector3 vel = Vector3.zero;
		for(int i = 0; i < Random.Range(4,6); i++){
			r = Random.Range(0,2*Mathf.PI);
			vel.x = Mathf.Cos(r) * v;
			vel.y = Mathf.Sin(r) * v;
			p.position = position;
			p.velocity = vel;
			p.startLifetime = p.lifetime = 0.5f;
			p.size = 1.7f;
			// MediumEffect, PowerupEffect and CheckpointEffect never set rotation, so their
			// particles reuse the last rotation p held on this instance.
			p.randomSeed = purple;
			GetComponent<ParticleSystem>().Emit(p);
		}
		Ring.SpawnRing(position,0.8f,purpleRing);
		
	}
	public void PowerupEffect(Vector3 position){
		position.z += 0.5f;
		float r;
		float v = 2.6f;
		Vector3 vel = Vector3.zero;
		for(int i = 0; i < Random.Range(4,6); i++){
			r = Random.Range(0,2*Mathf.PI);
			vel.x = Mathf.Cos(r) * v;
			vel.y = Mathf.Sin(r) * v;
			p.position = position;
			p.velocity = vel;
			p.startLifetime = p.lifetime = 0.5f;
			p.size = 1.7f;
			p.randomSeed = yellow;
			GetComponent<ParticleSystem>().Emit(p);
		}
		Ring.SpawnRing(position,0.8f,yellowRing);
	}
	public void BigEffect(Vector3 position){
		position.z += 0.5f;
		float r;
		float v = 2.8f;
		Vector3 vel = Vector3.zero;
		int power = 0;
		for(int i = 0; i < Random.Range(7,10); i++){
			r = Random.Range(0,2*Mathf.PI);
			vel.x = Mathf.Cos(r) * v;
			vel.y = Mathf.Sin(r) * v;
			p.position = position;
			p.velocity = vel;
			p.startLifetime = p.lifetime = 0.5f;
			p.size = 1.85f;
			// Random.Range(0,3) yields 0, 1 or 2 with equal chance, giving each particle the
			// green, yellow or purple seed.
			power = Random.Range(0,3);
			if(power == 0){
				p.randomSeed = green;
			}
			else if(power == 1){
				p.randomSeed = yellow;
			}
			else{
				p.randomSeed = purple;
			}
			GetComponent<ParticleSystem>().Emit(p);
		}
		Ring.SpawnRing(position,0.85f,yellowRing);
	}
	public void CheckpointEffect(Vector3 position){
		// Offsets z by only -0.05 and spawns no ring. The loop yields 10 or 11 particles.
		position.z -= 0.05f;
		float r;
		float v = 4;
		Vector3 vel = Vector3.zero;
		for(int i = 0; i < Random.Range(10,12); i++){
			r = Random.Range(0,2*Mathf.PI);
			vel.x = Mathf.Cos(r) * v;
			vel.y = Mathf.Sin(r) * v;
			p.position = position;
			p.velocity = vel;
			p.startLifetime = p.lifetime = 0.5f;
			p.size = 1.5f;
			p.randomSeed = yellow;
			GetComponent<ParticleSystem>().Emit(p);
		}
		
	}
	public void GoalEffect(Vector3 position){
		position.z -= 0.6f;
		float r;
		float v = 4;
		Vector3 vel = Vector3.zero;
		for(int i = 0; i < Random.Range(12,18); i++){
			r = Random.Range(0,2*Mathf.PI);
			vel.x = Mathf.Cos(r) * v;
			vel.y = Mathf.Sin(r) * v;
			p.position = position;
			p.velocity = vel;
			p.startLifetime = p.lifetime = 0.8f;
			p.size = Random.Range(1.5f,2);
			p.rotation = Random.Range(0,360);
			p.randomSeed = yellow;
			GetComponent<ParticleSystem>().Emit(p);
		}
	}

	public void RemoveAllParticles(){
		// Clears only this instance's ParticleSystem; the other registered managers keep their
		// particles.
		GetComponent<ParticleSystem>().Clear();
	}
}
